// Revit's stand-in: what BelviLix's electrical commands call beside MEP.cs: conduit creation and diameter, text notes,
// line-based detail instances, the draw order of detail elements and UV boxes of Autodesk.Revit.DB.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Electrical
{
    public partial class Conduit
    {
        public static Conduit Create(Document document, ElementId conduitType, XYZ startPoint, XYZ endPoint, ElementId levelId)
            => MEPCurveFactory.create(new Conduit(), document, null, conduitType, levelId, startPoint, endPoint, "Conduit");

        /// <summary>A conduit's diameter is its conduit diameter parameter, as in Revit.</summary>
        public override double Diameter => get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM)?.AsDouble() ?? 0.0;
    }
}

namespace Autodesk.Revit.DB
{
    public partial class TextNoteType : ElementType { }

    public partial class TextNote : Element
    {
        public TextNote() { m_category = BuiltInCategory.OST_TextNotes; }
        public string Text => m_props.TryGetValue("text", out object t) ? (string)t : "";
        public XYZ Coord => (Location as LocationPoint)?.Point;
        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, ElementId typeId)
        {
            document.checkModifiable();
            if (!(document.GetElement(typeId) is TextNoteType)) throw new Exceptions.ArgumentException("typeId is not a text note type.");
            TextNote note = new TextNote { m_typeId = typeId, OwnerViewId = viewId, Location = new LocationPoint(position) };
            note.m_props["text"] = text;
            document.addElement(note, "Text Note");
            return note;
        }
    }

    public partial class BoundingBoxUV
    {
        public BoundingBoxUV() { }
        public BoundingBoxUV(double minU, double minV, double maxU, double maxV) { Min = new UV(minU, minV); Max = new UV(maxU, maxV); }
        public UV Min { get; set; }
        public UV Max { get; set; }
    }

    /// <summary>The draw order of a view's detail elements, kept in the view: the last one is drawn on top.</summary>
    public static partial class DetailElementOrderUtils
    {
        public static void BringToFront(Document document, View view, ElementId detailId)
        {
            document.checkModifiable();
            if (document.GetElement(detailId)?.OwnerViewId != view.Id) throw new Exceptions.ArgumentException("The element is not a detail element of the view.");
            List<object> order = view.m_props.TryGetValue("drawOrder", out object o) ? ((List<object>)o).Where(x => Convert.ToInt64(x) != detailId.Value).ToList() : new List<object>();
            order.Add(detailId.Value);
            view.m_props["drawOrder"] = order;
            document.markModified(view);
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public partial class Document
    {
        /// <summary>A line-based detail component along the line in the view.</summary>
        public FamilyInstance NewFamilyInstance(Line line, FamilySymbol symbol, View view)
        {
            m_doc.checkModifiable();
            FamilyInstance fi = new FamilyInstance { m_typeId = symbol.Id, Location = new LocationCurve(line), OwnerViewId = view.Id };
            fi.m_category = symbol.m_category;
            m_doc.addElement(fi, symbol.Name);
            return fi;
        }
    }
}
