namespace Welvidor.BelviLix
{
    /// <summary>
    /// The domestic water standards the project's calculations can follow, by the number the project
    /// keeps (0: none chosen).
    /// </summary>
    public enum CRevDomesticWaterStd
    {
        DomesticWaterStandardID_EN806 = 1,
        DomesticWaterStandardID_Swiss = 2
    }
}
