namespace SelvaLin
{
    /// <summary>
    /// Why Esc is sent to Revit: to end an element pick, a tool or any running operation.
    /// </summary>
    public enum ESCPurpose
    {
        Esc_Operator,
        SelectElement,
        OpenTool,
    }
}
