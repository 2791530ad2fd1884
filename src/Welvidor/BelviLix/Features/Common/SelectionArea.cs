using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.Common;
using Welvidor.BelviLix.ViewModels;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix.Features.Common
{
    /// <summary>
    /// A selection area is a box from a bottom level up to a top level, each with an offset in
    /// millimetres: a generic model family of its own, named "code - description", whose type holds
    /// the area's settings. Elements are selected by it fully or partly; partly by their
    /// installation point or by their bounding box. These are the operations the selection area
    /// dialog hands back: define the outline, take it from a section box, pick an area to edit, and
    /// save.
    /// </summary>
    public static class SelectionArea
    {
        public enum CoverageId
        {
            Fully,
            Partly
        }

        public enum PickTypeId
        {
            InstallationPoint,
            BoundingBox
        }

        public const string ParamNameCode = "Selection Area Code";
        public const string ParamNameDescription = "Selection Area Description";
        public const string ParamNameCoverage = "Selection Area Coverage";
        public const string ParamNamePickType = "Selection Area Pick Type";
        public const string ParamNameTopLevel = "Top Level";
        public const string ParamNameTopOffset = "Top Offset";
        public const string ParamNameBottomOffset = "Bottom Offset";
        public const string ParamNameWidth = "Width";
        public const string ParamNameDepth = "Depth";
        public const string ParamNameHeight = "Height";

        /// <summary>
        /// The family file a new area is made from, beside the add-in.
        /// </summary>
        public static string templateFile
        {
            get { return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(new Uri(typeof(SelectionArea).Assembly.CodeBase).LocalPath), "Families", "Selection Area.rfa"); }
        }

        /// <summary>
        /// The user draws the area as a box in the view; its plan extent is the outline.
        /// </summary>
        public static Outline defineArea(UIDocument uiDoc)
        {
            PickedBox box = uiDoc.Selection.PickBox(PickBoxStyle.Enclosing, CRevString.localStr(73022, "Draw the selection area."));
            return planOutline(box.Min, box.Max);
        }

        /// <summary>
        /// The outline of the active 3D view's section box; null, with a notice, when the view has
        /// none.
        /// </summary>
        public static Outline sectionBoxArea(UIDocument uiDoc)
        {
            View3D view = uiDoc.ActiveView as View3D;
            if (view == null || !view.IsSectionBoxActive)
            {
                TaskDialog.Show("BelviLix", CRevString.localStr(73024, "Open a 3D view whose section box is on."));
                return null;
            }
            BoundingBoxXYZ box = view.GetSectionBox();
            return planOutline(box.Transform.OfPoint(box.Min), box.Transform.OfPoint(box.Max));
        }

        /// <summary>
        /// The user picks an area to edit; the dialog takes its settings and the outline is
        /// returned.
        /// </summary>
        internal static Outline editArea(UIDocument uiDoc, SelectionAreaVM vm)
        {
            Reference reference = uiDoc.Selection.PickObject(ObjectType.Element, new AreaFilter(), CRevString.localStr(73028, "Select the selection area to edit."));
            FamilyInstance area = (FamilyInstance)uiDoc.Document.GetElement(reference);
            CRevElementSettings settings = new CRevElementSettings(area);
            vm.EditableArea = area;
            vm.Code = settings.value(ParamNameCode);
            vm.Description = settings.value(ParamNameDescription);
            vm.Coverage = (CoverageId)settings.find(ParamNameCoverage).AsInteger();
            vm.PickType = (PickTypeId)settings.find(ParamNamePickType).AsInteger();
            ElementId topId = settings.find(ParamNameTopLevel).AsElementId();
            vm.TopLevel = vm.AllLevels.FirstOrDefault(l => l.Id == topId) ?? vm.TopLevel;
            vm.BottomLevel = vm.AllLevels.FirstOrDefault(l => l.Id == area.LevelId) ?? vm.BottomLevel;
            vm.TopOffset = millimetres(settings.find(ParamNameTopOffset).AsDouble());
            vm.BottomOffset = millimetres(settings.find(ParamNameBottomOffset).AsDouble());
            XYZ corner = ((LocationPoint)area.Location).Point;
            return new Outline(corner, new XYZ(corner.X + settings.find(ParamNameWidth).AsDouble(), corner.Y + settings.find(ParamNameDepth).AsDouble(), corner.Z));
        }

        /// <summary>
        /// Writes the dialog's area to the document: a new area gets a family of its own, made from
        /// the template; an edited one takes the new name and settings and is placed anew.
        /// </summary>
        internal static FamilyInstance save(Document doc, SelectionAreaVM vm, Outline outline)
        {
            using (Transaction t = new Transaction(doc, CRevString.localStr(73030, "Selection area")))
            {
                t.Start();
                FamilySymbol symbol;
                if (vm.EditableArea != null)
                {
                    symbol = vm.EditableArea.Symbol;
                    if (symbol.Family.Name != vm.FamilyName)
                    {
                        symbol.Family.Name = vm.FamilyName;
                    }
                    doc.Delete(vm.EditableArea.Id);
                }
                else
                {
                    string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), vm.FamilyName + ".rfa");
                    System.IO.File.Copy(templateFile, file, true);
                    Family family;
                    // The family of a deleted area of the same name stays in the project; it is used.
                    if (!doc.LoadFamily(file, out family))
                    {
                        family = new FilteredElementCollector(doc).OfClass(typeof(Family)).Cast<Family>().First(f => f.Name == vm.FamilyName);
                    }
                    System.IO.File.Delete(file);
                    symbol = family.Symbols().First();
                }
                symbol.LookupParameter(ParamNameCode).Set(vm.Code);
                symbol.LookupParameter(ParamNameDescription).Set(vm.Description);
                symbol.LookupParameter(ParamNameCoverage).Set((int)vm.Coverage);
                symbol.LookupParameter(ParamNamePickType).Set((int)vm.PickType);
                symbol.LookupParameter(ParamNameTopLevel).Set(vm.TopLevel.Id);
                symbol.LookupParameter(ParamNameTopOffset).Set(internalLength(vm.TopOffset));
                symbol.LookupParameter(ParamNameBottomOffset).Set(internalLength(vm.BottomOffset));
                symbol.LookupParameter(ParamNameWidth).Set(outline.MaximumPoint.X - outline.MinimumPoint.X);
                symbol.LookupParameter(ParamNameDepth).Set(outline.MaximumPoint.Y - outline.MinimumPoint.Y);
                symbol.LookupParameter(ParamNameHeight).Set(vm.CalculateHeight());
                symbol.Activate();
                XYZ corner = new XYZ(outline.MinimumPoint.X, outline.MinimumPoint.Y, vm.BottomLevel.Elevation + internalLength(vm.BottomOffset));
                FamilyInstance area = doc.Create.NewFamilyInstance(corner, symbol, vm.BottomLevel, StructuralType.NonStructural);
                t.Commit();
                return area;
            }
        }

        private static Outline planOutline(XYZ a, XYZ b)
        {
            return new Outline(new XYZ(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), 0.0), new XYZ(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), 0.0));
        }

        private static double internalLength(string millimetres)
        {
            double value;
            double.TryParse(millimetres, out value);
            return UnitUtils.ConvertToInternalUnits(value, UnitTypeId.Millimeters);
        }

        private static string millimetres(double feet)
        {
            return Math.Round(UnitUtils.ConvertFromInternalUnits(feet, UnitTypeId.Millimeters), 3).ToString();
        }

        /// <summary>
        /// Lets the user pick only selection areas.
        /// </summary>
        private class AreaFilter : ISelectionFilter
        {
            public bool AllowElement(Element elem)
            {
                return elem is FamilyInstance instance && instance.Category?.Id.Value == (long)ElemType.SelectionArea
                    && new CRevElementSettings(instance).find(ParamNameCode) != null;
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }
        }
    }
}
