// Revit's stand-in: what BelviLix's cable tray filling and distribution box commands call beside
// Electrical/: a cable tray's shape and direct shapes of Autodesk.Revit.DB.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Electrical
{
    /// <summary>The shape of a cable tray's cross-section, as BelviLix reads it: round or rectangular.</summary>
    public enum CableTrayShape
    {
        Invalid,
        Round,
        Rectangular
    }

    public partial class CableTray
    {
        /// <summary>Round when the tray has a diameter, else rectangular.</summary>
        public CableTrayShape GetShapeType() => Diameter > 0 ? CableTrayShape.Round : CableTrayShape.Rectangular;
    }
}

namespace Autodesk.Revit.DB
{
    /// <summary>A model element of the category with the geometry given to it; its box is the geometry's extent.</summary>
    public partial class DirectShape : Element
    {
        public static DirectShape CreateElement(Document document, ElementId categoryId)
        {
            document.checkModifiable();
            DirectShape shape = new DirectShape { m_category = (BuiltInCategory)categoryId.Value };
            document.addElement(shape, "");
            return shape;
        }

        public string ApplicationId
        {
            get => m_props.TryGetValue("applicationId", out object a) ? (string)a : "";
            set { Document.checkModifiable(); m_props["applicationId"] = value; Document.markModified(this); }
        }

        public string ApplicationDataId
        {
            get => m_props.TryGetValue("applicationDataId", out object a) ? (string)a : "";
            set { Document.checkModifiable(); m_props["applicationDataId"] = value; Document.markModified(this); }
        }

        /// <summary>Takes curves as the shape; the element's box becomes their extent.</summary>
        public void SetShape(IList<GeometryObject> shape)
        {
            Document.checkModifiable();
            List<XYZ> points = shape.OfType<Curve>().SelectMany(c => c.Tessellate()).ToList();
            if (points.Count == 0) throw new Exceptions.ArgumentException("The shape holds no geometry.");
            m_props["bbox"] = new[] { new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)), new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)) };
            Document.markModified(this);
        }
    }
}
