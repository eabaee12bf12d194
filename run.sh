#!/usr/bin/env bash
# Builds and starts the launcher (./run.sh), or builds and runs the tests (./run.sh test), with
# what they need from stubs/: the stand-in site served on 127.0.0.1:8080, the registry key that
# Windows already has, Mono with MONO_IOMAP=all, and Xvfb where no display is set.
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
mkdir -p ~/.mono/registry/CurrentUser/software/microsoft/windows/"windows error reporting"
dotnet build tests/LauncherTests
cp stubs/client/bin/Debug/net48/main.exe stubs/site/clientes/muWlauncher/update/mwupdater.exe
python3 -m http.server 8080 --bind 127.0.0.1 --directory stubs/site >/dev/null 2>&1 &
trap "kill $!" EXIT
sleep 1
x() { if [ -n "$DISPLAY" ]; then "$@"; else xvfb-run -a -s "-screen 0 1280x1024x24" "$@"; fi; }
if [ "$1" = test ]; then
  x dotnet test tests/LauncherTests --no-build
else
  cd src/WindowsFormsApplication2/bin/Debug/net48
  x mono WindowsFormsApplication2.exe
fi
