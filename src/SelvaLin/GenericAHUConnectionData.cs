namespace SelvaLin
{
    /// <summary>
    /// A duct connection of the generic AHU: its side and place on it (percent along the side),
    /// size (mm), flow and pressure drop, and the parts of its air stream.
    /// </summary>
    public class GenericAHUConnectionData
    {
        public AHUSideEnum Side { get; set; }

        public int Place { get; set; } = 50;

        public int Width { get; set; } = 400;

        public int Height { get; set; } = 400;

        public double Flow { get; set; }

        public double PressureDrop { get; set; }

        public bool IfZoneheater { get; set; }

        public bool IfFiltersection { get; set; }

        public bool IfSilenser { get; set; }

        public bool IfDamper { get; set; }

        public string Other { get; set; } = "";

        /// <summary>
        /// The connection may be changed: it is not connected in the model.
        /// </summary>
        public bool IfCanModified { get; set; } = true;
    }
}
