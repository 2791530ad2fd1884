namespace Welvidor.RevitAPI.Common
{
    /// <summary>
    /// The size of a connector or component.
    /// </summary>
    public class DimensionData
    {
    }
}
