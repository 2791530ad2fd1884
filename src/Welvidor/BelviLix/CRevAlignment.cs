namespace Welvidor.BelviLix
{
    /// <summary>
    /// The edge of an element that a height is given for.
    /// </summary>
    public enum CRevAlignment
    {
        reBottom,
        reCenter,
        reTop
    }
}
