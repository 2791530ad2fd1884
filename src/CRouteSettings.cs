/// <summary>
/// How the route wizard routes: the direction a crossing leaves its host in (vertical, or
/// sideways in plan), the clearance it keeps and the segment it crosses (the ends of its line and
/// its size), in internal units; for a route to a terminal, the elbow angle in degrees, the length
/// kept straight for a reducer where the route leaves an open end, and whether the route joins the
/// terminal's line (a tee or tap) rather than its open end.
/// </summary>
public unsafe struct CRouteSettings
{
    public bool vertical;
    public double clearance;
    public fixed double obstacle[7];
    public double angle;
    public double reducerSpace;
    public bool junction;
}
