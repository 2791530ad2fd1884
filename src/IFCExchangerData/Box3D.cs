namespace IFCExchangerData
{
    /// <summary>
    /// A box that may stand tilted: its centre, its axes (of unit length) and its sizes along them
    /// (length along X, width along Y, height along Z).
    /// </summary>
    public class Box3D
    {
        public Point3D CenterPoint = new Point3D(0, 0, 0);
        public Point3D AxisX = new Point3D(1, 0, 0);
        public Point3D AxisY = new Point3D(0, 1, 0);
        public Point3D AxisZ = new Point3D(0, 0, 1);
        public double Length;
        public double Width;
        public double Height;
    }
}
