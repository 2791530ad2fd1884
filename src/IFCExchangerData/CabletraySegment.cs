namespace IFCExchangerData
{
    /// <summary>
    /// A cable tray segment of an IFC model.
    /// </summary>
    public class CabletraySegment : FlowSegment
    {
    }
}
