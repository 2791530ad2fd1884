using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalreRen
{
    /// <summary>
    /// The clearance analysis's settings of a document, in feet: the grid's cell size, the height
    /// required above a region, the gap under a ceiling or slab that is not counted, the bands of
    /// clear height and their colours, raised and lowered floors, and the legend's text.
    /// </summary>
    public class ClearanceConfigureData
    {
        private const double mm = 1 / 304.8;

        public double m_gridSize = 500 * mm;
        public double m_expectedHeight = 2500 * mm;
        public double m_ignoreHeightForClearance = 0;
        public List<ColorRegionData> m_colorRegionValues = new List<ColorRegionData>
        {
            new ColorRegionData { m_lowHeight = double.MinValue, m_highHeight = 2200 * mm, m_color = new ColorWithTransparency(255, 0, 0, 50) },
            new ColorRegionData { m_lowHeight = 2200 * mm, m_highHeight = 2500 * mm, m_color = new ColorWithTransparency(255, 255, 0, 50) },
            new ColorRegionData { m_lowHeight = 2500 * mm, m_highHeight = double.MaxValue, m_color = new ColorWithTransparency(0, 255, 0, 50) },
        };
        public bool m_bIsEnableRiseFallFloor = false;
        public double m_highestRiseFloor = 300 * mm;
        public double m_lowestFallFloor = 300 * mm;
        public double m_headerTextHeight = 5 * mm;
        public Color m_headerTextColor = new Color(0, 0, 0);
    }
}
