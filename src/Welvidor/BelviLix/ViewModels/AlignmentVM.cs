using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// The reference of an offset: the level's elevation in millimetres, shown when absolute heights
    /// are allowed.
    /// </summary>
    public class AlignmentVM : VMBase
    {
        public bool IsAbsoluteHeightLevelsAllowed { get => PropertyValue(() => IsAbsoluteHeightLevelsAllowed); set => SetPropertyValue(() => IsAbsoluteHeightLevelsAllowed, value); }

        public int Elevation { get => PropertyValue(() => Elevation); set => SetPropertyValue(() => Elevation, value); }
    }
}
