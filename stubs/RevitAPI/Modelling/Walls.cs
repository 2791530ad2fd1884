// Revit's stand-in: walls made on a line of a level, facing left of their line (see Clash/Elements.cs).

namespace Autodesk.Revit.DB
{
    public partial class Wall
    {
        /// <summary>The side the wall faces: its line's direction turned a right angle clockwise in plan.</summary>
        public XYZ Orientation
        {
            get
            {
                Curve c = ((LocationCurve)Location).Curve;
                XYZ d = c.GetEndPoint(1).Subtract(c.GetEndPoint(0)).Normalize();
                return new XYZ(d.Y, -d.X, 0);
            }
        }
        public static Wall Create(Document document, Curve curve, ElementId levelId, bool structural)
        {
            document.checkModifiable();
            Wall wall = new Wall { LevelId = levelId, Location = new LocationCurve(curve) };
            document.addElement(wall, "Wall");
            return wall;
        }
    }
}
