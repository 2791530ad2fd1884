// Revit's stand-in: the creation factories of Autodesk.Revit.Creation, making elements in the in-memory document.
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Creation
{
    public partial class Document
    {
        private readonly DB.Document m_doc;
        internal Document(DB.Document doc) { m_doc = doc; }
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            FamilyInstance fi = NewFamilyInstance(location, symbol, structuralType);
            fi.LevelId = level?.Id ?? ElementId.InvalidElementId;
            return fi;
        }
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType)
        {
            m_doc.checkModifiable();
            // This stub places an instance of any symbol without checking it, unlike Revit, which
            // throws when the symbol is not active.
            FamilyInstance fi = new FamilyInstance { m_typeId = symbol.Id, Location = new LocationPoint(location) };
            fi.m_category = symbol.m_category;
            Fittings.fromType(fi, symbol, location);
            m_doc.addElement(fi, symbol.Name);
            return fi;
        }
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, View view)
        {
            FamilyInstance fi = NewFamilyInstance(location, symbol, StructuralType.NonStructural);
            fi.OwnerViewId = view.Id;
            return fi;
        }
        public DetailCurve NewDetailCurve(View view, Curve curve)
        {
            m_doc.checkModifiable();
            DetailLine line = new DetailLine { Location = new LocationCurve(curve), OwnerViewId = view.Id };
            line.m_category = BuiltInCategory.OST_Lines;
            m_doc.addElement(line, "Detail Line");
            return line;
        }
    }
    public partial class FamilyItemFactory
    {
        internal FamilyItemFactory(DB.Document doc) { }
    }
}
namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural, Beam, Brace, Column, Footing, UnknownFraming }
}
