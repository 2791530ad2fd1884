/// <summary>
/// A connector named by its element's id and its own id on the element.
/// </summary>
public struct CConnectionId
{
    public long elementId;
    public int connectorId;
}
