// Stand-in for the outside Resolution.CResolution class that the launcher compiles in: changes
// the primary display's mode to width x height through user32.
using System.Runtime.InteropServices;

namespace Resolution
{
    public class CResolution
    {
        private const int ENUM_CURRENT_SETTINGS = -1;
        private const int CDS_TEST = 2;
        private const int DISP_CHANGE_SUCCESSFUL = 0;

        [DllImport("user32.dll")]
        private static extern int EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE1 devMode);
        [DllImport("user32.dll")]
        private static extern int ChangeDisplaySettings(ref DEVMODE1 devMode, int flags);

        public CResolution(int width, int height)
        {
            DEVMODE1 modo = new DEVMODE1();
            modo.dmSize = (short)Marshal.SizeOf(modo);
            if (EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref modo) != 0)
            {
                modo.dmPelsWidth = width;
                modo.dmPelsHeight = height;
                if (ChangeDisplaySettings(ref modo, CDS_TEST) == DISP_CHANGE_SUCCESSFUL)
                {
                    ChangeDisplaySettings(ref modo, 0);
                }
            }
        }
    }
}
