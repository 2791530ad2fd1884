namespace IFCExchangerData
{
    /// <summary>
    /// A pipe segment of an IFC model.
    /// </summary>
    public class PipeSegment : FlowSegment
    {
    }
}
