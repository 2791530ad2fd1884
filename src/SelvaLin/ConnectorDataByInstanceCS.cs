using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace SelvaLin
{
    /// <summary>
    /// A connector of a placed unit, in the unit's own coordinates: place, directions, whether it is
    /// connected, profile and size, system and flow direction.
    /// </summary>
    public class ConnectorDataByInstanceCS
    {
        public ConnectorDataByInstanceCS(XYZ origin, XYZ directionZ, XYZ directionX, bool isConnected, ConnectorProfileType shape,
            double width, double height, double diameter, DuctSystemType systemType, FlowDirectionType flowDirection)
        {
            Origin = origin;
            DirectionZ = directionZ;
            DirectionX = directionX;
            IsConnected = isConnected;
            Shape = shape;
            Width = width;
            Height = height;
            Diameter = diameter;
            SystemType = systemType;
            FlowDirection = flowDirection;
        }

        public XYZ Origin { get; }
        public XYZ DirectionZ { get; }
        public XYZ DirectionX { get; }
        public bool IsConnected { get; }
        public ConnectorProfileType Shape { get; }
        public double Width { get; }
        public double Height { get; }
        public double Diameter { get; }
        public DuctSystemType SystemType { get; }
        public FlowDirectionType FlowDirection { get; }
    }
}
