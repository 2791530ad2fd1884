namespace BelviLixConvertCommonData
{
    /// <summary>
    /// A point of converted data, in Revit's internal units (feet).
    /// </summary>
    public class RevitMEPPoint
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }
    }
}
