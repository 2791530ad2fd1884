namespace BelviLixPluginsSHCommonData
{
    /// <summary>
    /// A segment of the support and hanger data: an MEP element's location line.
    /// </summary>
    public class Line3D
    {
        public Line3D(Point3D start, Point3D end)
        {
            Start = start;
            End = end;
        }

        public Point3D Start { get; }
        public Point3D End { get; }
    }
}
