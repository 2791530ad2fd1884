/// <summary>
/// How the route wizard routes: the direction a crossing leaves its host in (vertical, or
/// sideways in plan), the clearance it keeps and the segment it crosses (the ends of its line and
/// its size), in internal units.
/// </summary>
public unsafe struct CRouteSettings
{
    public bool vertical;
    public double clearance;
    public fixed double obstacle[7];
}
