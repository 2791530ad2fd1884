namespace BelviLixPluginsSHCommonData
{
    /// <summary>
    /// The MEP element a support carries, as the support's data keeps it: its location line.
    /// </summary>
    public class MEPModelData
    {
        public MEPModelData(Line3D location)
        {
            Location = location;
        }

        public Line3D Location { get; }

        /// <summary>
        /// The element's direction, of unit length: the normal of the plane a support stands in.
        /// </summary>
        public Vector3D GetMEPNormal()
        {
            double x = Location.End.X - Location.Start.X, y = Location.End.Y - Location.Start.Y, z = Location.End.Z - Location.Start.Z;
            double l = System.Math.Sqrt(x * x + y * y + z * z);
            return new Vector3D(x / l, y / l, z / l);
        }

        public MEPModelData(Line3D location, string uniqueId) : this(location)
        {
            m_uniqueId = uniqueId;
        }

        /// <summary>
        /// The element's unique id.
        /// </summary>
        public string UniqueIdentify()
        {
            return m_uniqueId;
        }

        private readonly string m_uniqueId;
    }
}
