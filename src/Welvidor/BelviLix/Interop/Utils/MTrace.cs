using System;

namespace Welvidor.BelviLix.Interop.Utils
{
    /// <summary>
    /// BelviLix's trace: a line with its level goes to the .NET trace listeners.
    /// </summary>
    public static class MTrace
    {
        public const int Note = 1;

        public const int Error = 3;

        public static void WriteLine(int level, string text)
        {
            System.Diagnostics.Trace.WriteLine(text, "BelviLix " + level);
        }
    }
}
