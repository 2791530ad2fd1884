namespace RalreRen
{
    /// <summary>
    /// Where the grid clearance analysis lays its grid: over everything analysed, over a picked
    /// rectangle, or over the range of the previous run.
    /// </summary>
    public enum GridRangeOption
    {
        All,
        SelectByRectangle,
        UseLastSelection
    }
}
