/*
 * Pairs a presence flag with a text for each common part; it is kept inside GenericAHUData and so
 * written to XML with it, and its texts start empty, not null.
 */
namespace SelvaLin
{
    /// <summary>
    /// The parts of the generic AHU common to its air streams.
    /// </summary>
    public class GenericAHUCommonData
    {
        public bool IfHeatExchanger { get; set; }

        public string HeatExchanger { get; set; } = "";

        public bool IfHeater { get; set; }

        public string Heater { get; set; } = "";

        public bool IfCooling { get; set; }

        public string Cooling { get; set; } = "";

        public bool IfInspection { get; set; }

        public string Inspection { get; set; } = "";

        public bool IfControlSystem { get; set; }

        public string ControlSystem { get; set; } = "";

        /// <summary>
        /// Other has no presence flag of its own.
        /// </summary>
        public string Other { get; set; } = "";
    }
}
