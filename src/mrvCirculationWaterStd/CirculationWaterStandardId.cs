namespace mrvCirculationWaterStd
{
    /// <summary>
    /// The circulation water standards, by the number the project keeps (0: none chosen).
    /// </summary>
    public enum CirculationWaterStandardId
    {
        CirculationWaterStandardId_DIN1988 = 1,
        CirculationWaterStandardId_Swiss = 2
    }
}
