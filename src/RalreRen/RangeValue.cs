namespace RalreRen
{
    /// <summary>
    /// A range of values (from, to) that the clash engine keeps in its vectors.
    /// </summary>
    internal struct RangeValue
    {
        internal double m_from;
        internal double m_to;
    }
}
