using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SelvaLin
{
    /// <summary>
    /// Windows' messages to Revit's main window.
    /// </summary>
    public static class User32
    {
        public const uint WM_KEYDOWN = 0x0100;

        /// <summary>
        /// Revit's main window; zero where there is none (a session without a window).
        /// </summary>
        public static IntPtr _revit_window_handle = Process.GetCurrentProcess().MainWindowHandle;

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
    }
}
