namespace RalreRen
{
    /// <summary>
    /// A clash between a source and a target: hard when their solids overlap deeper than the
    /// tolerance (m_depth, feet), soft when they only come closer than the soft clash distance.
    /// </summary>
    public class ClashResult
    {
        public ClashObject m_source;
        public ClashObject m_target;
        public bool m_isHard;
        public double m_depth;
    }
}
