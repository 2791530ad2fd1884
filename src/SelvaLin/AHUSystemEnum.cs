namespace SelvaLin
{
    /// <summary>
    /// The air streams of a generic AHU.
    /// </summary>
    public enum AHUSystemEnum
    {
        AHU_SYSTEM_OUTDOOR_AIR,
        AHU_SYSTEM_SUPPLY_AIR,
        AHU_SYSTEM_EXTRACT_AIR,
        AHU_SYSTEM_EXHAUST_AIR,
    }
}
