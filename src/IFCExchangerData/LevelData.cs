namespace IFCExchangerData
{
    /// <summary>
    /// The storey an IFC element stands on: its name and elevation (mm).
    /// </summary>
    public class LevelData
    {
        public string Name = "";
        public double Elevation;
    }
}
