namespace IFCExchangerData
{
    /// <summary>
    /// A point or direction of the IFC exchange's data.
    /// </summary>
    public class Point3D
    {
        public double X;
        public double Y;
        public double Z;

        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
