/// <summary>
/// A segment a connection tool works on, as the route wizard takes it: its element id, the ends of
/// its line and its size (diameter, or the side it crosses with), in internal units.
/// </summary>
public unsafe struct CConnectionHost
{
    public long hostId;
    public fixed double line[6];
    public double size;
}
