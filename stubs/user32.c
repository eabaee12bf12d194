/* Stand-in for Windows' user32.dll on other systems (built as libuser32.so beside the launcher).
   Each call the launcher makes answers success and is printed with its arguments to stderr; the
   display mode that ChangeDisplaySettings sets is kept, and EnumDisplaySettings returns it. */
#include <stdio.h>

typedef struct {
    char dmDeviceName[32];
    short dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
    int dmFields;
    short dmPrinter[13];
    char dmFormName[32];
    short dmLogPixels, dmBitsPerPel;
    int dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency, dmRest[8];
} DEVMODE1;

static int width = 1024, height = 768;

void *SetParent(void *hWnd, void *hWndParent)
{
    fprintf(stderr, "user32: SetParent(%p, %p)\n", hWnd, hWndParent);
    return hWndParent;
}

int SetWindowPos(void *hWnd, int hWndInsertAfter, int x, int y, int w, int h, unsigned flags)
{
    fprintf(stderr, "user32: SetWindowPos(%p, %d, %d, %d, %d, %d, 0x%x)\n", hWnd, hWndInsertAfter, x, y, w, h, flags);
    return 1;
}

int ShowWindow(void *hWnd, int nCmdShow)
{
    fprintf(stderr, "user32: ShowWindow(%p, %d)\n", hWnd, nCmdShow);
    return 1;
}

int RegisterHotKey(void *hWnd, int id, int fsModifiers, int vk)
{
    fprintf(stderr, "user32: RegisterHotKey(%p, %d, 0x%x, 0x%x)\n", hWnd, id, fsModifiers, vk);
    return 1;
}

int UnregisterHotKey(void *hWnd, int id)
{
    fprintf(stderr, "user32: UnregisterHotKey(%p, %d)\n", hWnd, id);
    return 1;
}

int SetWindowLong(void *hWnd, int nIndex, int dwNewLong)
{
    fprintf(stderr, "user32: SetWindowLong(%p, %d, 0x%x)\n", hWnd, nIndex, dwNewLong);
    return 1;
}

int EnumDisplaySettings(const char *deviceName, int modeNum, DEVMODE1 *mode)
{
    fprintf(stderr, "user32: EnumDisplaySettings(%s, %d) = %dx%d\n", deviceName ? deviceName : "NULL", modeNum, width, height);
    mode->dmFields = 0x40000 | 0x80000 | 0x100000;
    mode->dmBitsPerPel = 32;
    mode->dmPelsWidth = width;
    mode->dmPelsHeight = height;
    return 1;
}

int ChangeDisplaySettings(DEVMODE1 *mode, int flags)
{
    fprintf(stderr, "user32: ChangeDisplaySettings(%dx%d, %d)\n", mode->dmPelsWidth, mode->dmPelsHeight, flags);
    if (flags != 2) {
        width = mode->dmPelsWidth;
        height = mode->dmPelsHeight;
    }
    return 0;
}
