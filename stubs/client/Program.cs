// Stand-in for the two other programs the launcher starts, the game client (main.exe) and the
// launcher updater (mwu.dll): writes its file name and arguments to started.txt beside itself,
// then ends after a few seconds.
using System;
using System.IO;
using System.Reflection;
using System.Threading;

static class Program
{
    static void Main(string[] args)
    {
        string programa = Assembly.GetEntryAssembly().Location;
        File.AppendAllText(Path.Combine(Path.GetDirectoryName(programa), "started.txt"),
            Path.GetFileName(programa) + " " + string.Join(" ", args) + Environment.NewLine);
        Thread.Sleep(8000);
    }
}
