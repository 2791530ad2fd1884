namespace IFCExchangerData
{
    /// <summary>
    /// A duct segment of an IFC model.
    /// </summary>
    public class DuctSegment : FlowSegment
    {
    }
}
