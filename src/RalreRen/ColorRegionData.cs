using Autodesk.Revit.DB;

namespace RalreRen
{
    /// <summary>
    /// A band of clear heights, from m_lowHeight up to but not including m_highHeight (feet), and
    /// the colour it is drawn in.
    /// </summary>
    public class ColorRegionData
    {
        public double m_lowHeight;
        public double m_highHeight;
        public ColorWithTransparency m_color;

        public bool Contains(double height)
        {
            return height >= m_lowHeight && height < m_highHeight;
        }
    }
}
