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
    }
}
