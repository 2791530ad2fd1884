namespace IFCExchangerData
{
    /// <summary>
    /// A segment of an IFC model's flow network: its storey, system type and insulation.
    /// </summary>
    public class FlowSegment
    {
        public LevelData Level = new LevelData();
        public SystemTypeData MEPSystemType = new SystemTypeData();
        public string InsulationName = "";
        public double InsulationThickness;
    }
}
