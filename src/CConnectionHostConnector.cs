/// <summary>
/// A connector of a connection host: its id on the host's element.
/// </summary>
public struct CConnectionHostConnector
{
    public int id;
}
