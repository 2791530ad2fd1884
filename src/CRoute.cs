/// <summary>
/// The route the wizard gives a host: the host's id and the four points of its detour, where it
/// leaves the host's line, turns, turns back and joins the line again.
/// </summary>
public unsafe struct CRoute
{
    public long hostId;
    public fixed double points[12];
}
