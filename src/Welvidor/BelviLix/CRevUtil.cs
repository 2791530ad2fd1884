using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Helpers on the host's window (a modeless tool gives Revit the focus and an Esc to end the
    /// pick that Revit waits in) and on what the active view shows.
    /// </summary>
    public static class CRevUtil
    {
        /// <summary>
        /// Whether elements of the category show in the active view; allVisible tells the same.
        /// </summary>
        public static bool checkVisibility(Document document, BuiltInCategory category, ref bool allVisible)
        {
            Category revitCategory = Category.GetCategory(document, category);
            allVisible = revitCategory == null || document.ActiveView == null || revitCategory.get_Visible(document.ActiveView);
            return allVisible;
        }

        /// <summary>
        /// Whether the file or folder exists; false when the answer takes longer than the timeout, as a
        /// network path that does not answer may.
        /// </summary>
        public static bool PathExistsWithTimeout(string path, int timeoutMs, BrowsePathType type)
        {
            System.Threading.Tasks.Task<bool> exists = System.Threading.Tasks.Task.Run(() => type == BrowsePathType.bt_Folder ? System.IO.Directory.Exists(path) : System.IO.File.Exists(path));
            return exists.Wait(timeoutMs) && exists.Result;
        }

        public static void setFocusToRevit()
        {
            SetForegroundWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
        }

        public static void sendEscToRevit()
        {
            PostMessage(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, WM_KEYDOWN, new IntPtr(VK_ESCAPE), IntPtr.Zero);
        }

        private const uint WM_KEYDOWN = 0x0100;

        private const int VK_ESCAPE = 0x1B;

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
    }
}
