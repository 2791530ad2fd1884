namespace Welvidor.BelviLix
{
    /// <summary>
    /// The part of a segment that an offset is given for: its centre, top or bottom; Default lets
    /// the picked alignment decide.
    /// </summary>
    public enum AlignmentTarget
    {
        Default,
        Center,
        Top,
        Bottom
    }
}
