/// <summary>
/// The routes the route wizard gives, in native memory that the wizard owns.
/// </summary>
public unsafe struct CRouteArray
{
    public int numberOfItems;
    public CRoute* items;
}
