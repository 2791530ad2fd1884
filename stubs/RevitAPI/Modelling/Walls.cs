// Revit's stand-in: walls (a line on a level, facing left of its line) and the solids and planar faces that
// a wall's geometry would be made of; the stand-in's walls give no geometry.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class Wall : Element
    {
        public Wall() { m_category = BuiltInCategory.OST_Walls; }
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

    public partial class Solid : GeometryObject
    {
        public FaceArray Faces { get; } = new FaceArray();
    }

    public partial class FaceArray : IEnumerable
    {
        internal readonly List<Face> m_items = new List<Face>();
        public int Size => m_items.Count;
        public IEnumerator GetEnumerator() => m_items.GetEnumerator();
    }

    public abstract partial class Face : GeometryObject { }

    public partial class PlanarFace : Face
    {
        public XYZ FaceNormal { get; internal set; }
    }
}
