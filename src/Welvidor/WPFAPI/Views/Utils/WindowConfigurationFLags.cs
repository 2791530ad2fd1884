using System;

namespace Welvidor.WPFAPI.Views.Utils
{
    /// <summary>
    /// How a window configuration shows its window.
    /// </summary>
    [Flags]
    public enum WindowConfigurationFLags
    {
        None = 0,
        UseSharedPositionFlag = 1
    }
}
