namespace Welvidor.BelviLix
{
    /// <summary>
    /// How a cable tray filling draws the tray: as a flat cross-section, in three dimensions, or in
    /// three dimensions with its slots.
    /// </summary>
    public enum CRevCableTrayShape
    {
        eTwoDimensions,
        eThreeDimensions,
        eThreeDimensionsWithSlots
    }
}
