using System;

namespace SelvaLin
{
    /// <summary>
    /// Ends what runs in Revit (a pick, a tool) as the user's Esc key does.
    /// </summary>
    public static class RevitRubberPick
    {
        /// <summary>
        /// Posts Esc to Revit's main window; without a window nothing runs that Esc could end.
        /// </summary>
        public static void SendESC(ESCPurpose purpose = ESCPurpose.Esc_Operator)
        {
            if (User32._revit_window_handle != IntPtr.Zero)
            {
                User32.PostMessage(User32._revit_window_handle, User32.WM_KEYDOWN, (IntPtr)27, IntPtr.Zero);
            }
        }
    }
}
