namespace Welvidor.RevitAPI.Common
{
    /// <summary>
    /// The size of a connector or component.
    /// </summary>
    public class DimensionData
    {
        /// <summary>
        /// The diameter of a round size, in internal units.
        /// </summary>
        public double diameter { get; set; }

        /// <summary>
        /// The width and height of a rectangular size, in internal units.
        /// </summary>
        public double width { get; set; }

        public double height { get; set; }

        /// <summary>
        /// Swaps the width and the height.
        /// </summary>
        public void Swap()
        {
            double width = this.width;
            this.width = height;
            height = width;
        }
    }
}
