/*
 * Converts a document's stored clearance configuration from feet to millimetres for editing, then
 * back. The constructor copies each value once, so edits stay in the properties until apply writes
 * them, and the band list, into the same ClearanceConfigureData it was given. apply does not
 * validate, so check isValid first.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalreRen
{
    /// <summary>
    /// The clearance analysis's settings of a document, in millimetres, as the settings window
    /// edits them; apply writes them back.
    /// </summary>
    public class ClearanceSettingsVM
    {
        /// <summary>
        /// Exactly 304.8 mm per foot; for example, the default 500 mm cell is stored as about 1.640
        /// ft and shows as 500 again.
        /// </summary>
        private const double mmPerFoot = 304.8;
        private readonly ClearanceConfigureData m_config;

        public ClearanceSettingsVM(ClearanceConfigureData config)
        {
            m_config = config;
            GridSize = config.m_gridSize * mmPerFoot;
            ExpectedHeight = config.m_expectedHeight * mmPerFoot;
            IgnoreHeight = config.m_ignoreHeightForClearance * mmPerFoot;
            RiseFallFloors = config.m_bIsEnableRiseFallFloor;
            HighestRise = config.m_highestRiseFloor * mmPerFoot;
            LowestFall = config.m_lowestFallFloor * mmPerFoot;
            TextHeight = config.m_headerTextHeight * mmPerFoot;
            // Open band ends are stored as double.MinValue or double.MaxValue. Any value beyond
            // half of either reads as no limit and shows as an empty field, so the default lowest
            // band has an empty Low and a High of 2200.
            Bands = new ObservableCollection<ClearanceBandVM>(config.m_colorRegionValues.Select(r => new ClearanceBandVM
            {
                Low = r.m_lowHeight <= double.MinValue / 2 ? null : r.m_lowHeight * mmPerFoot,
                High = r.m_highHeight >= double.MaxValue / 2 ? null : r.m_highHeight * mmPerFoot,
                Red = (byte)r.m_color.GetRed(), Green = (byte)r.m_color.GetGreen(), Blue = (byte)r.m_color.GetBlue(), Transparency = (byte)r.m_color.GetTransparency()
            }));
        }

        public double GridSize { get; set; }
        public double ExpectedHeight { get; set; }
        public double IgnoreHeight { get; set; }
        public bool RiseFallFloors { get; set; }
        public double HighestRise { get; set; }
        public double LowestFall { get; set; }
        public double TextHeight { get; set; }
        public ObservableCollection<ClearanceBandVM> Bands { get; }

        /// <summary>
        /// The cell size and the needed height must be positive.
        /// </summary>
        public bool isValid()
        {
            // The ignored gap may be zero, but cell size, required height and text height must be
            // above zero; rise and fall values and bands are not checked.
            return GridSize > 0 && ExpectedHeight > 0 && IgnoreHeight >= 0 && TextHeight > 0;
        }

        public void apply()
        {
            m_config.m_gridSize = GridSize / mmPerFoot;
            m_config.m_expectedHeight = ExpectedHeight / mmPerFoot;
            m_config.m_ignoreHeightForClearance = IgnoreHeight / mmPerFoot;
            m_config.m_bIsEnableRiseFallFloor = RiseFallFloors;
            m_config.m_highestRiseFloor = HighestRise / mmPerFoot;
            m_config.m_lowestFallFloor = LowestFall / mmPerFoot;
            m_config.m_headerTextHeight = TextHeight / mmPerFoot;
            // Replaces the whole list, so band order and count match the window. An empty Low or
            // High goes back to the unbounded sentinel.
            m_config.m_colorRegionValues = Bands.Select(b => new ColorRegionData
            {
                m_lowHeight = b.Low.HasValue ? b.Low.Value / mmPerFoot : double.MinValue,
                m_highHeight = b.High.HasValue ? b.High.Value / mmPerFoot : double.MaxValue,
                m_color = new ColorWithTransparency(b.Red, b.Green, b.Blue, b.Transparency)
            }).ToList();
        }
    }
}
