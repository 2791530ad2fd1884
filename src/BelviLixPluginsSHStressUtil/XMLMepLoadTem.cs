namespace BelviLixPluginsSHStressUtil
{
    /// <summary>
    /// The load an MEP element, by its unique id, was last calculated with: its material and a
    /// weight (kg/m) the user gave instead of the calculated one (0 for none).
    /// </summary>
    public class XMLMepLoadTem
    {
        public string MepElementId { get; set; }

        public double UserDefineValue { get; set; }

        public string Materials { get; set; }
    }
}
