using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Welvidor.BelviLix.ViewModels;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix.Features.Electrical
{
    /// <summary>
    /// A generic distribution box: a duct fitting of the family made from Families/Generic
    /// Distribution Box.rfa beside the add-in. Its length, width and height in millimetres name its
    /// type, which holds them and its national classification. Its point is its centre, the
    /// dialog's centre offset above its level.
    /// </summary>
    public static class GenericDistributionBox
    {
        /// <summary>
        /// The product part class of the generic distribution box.
        /// </summary>
        public const int PartClassId = 211;

        public const string FamilyName = "Generic Distribution Box";

        /// <summary>
        /// The family file the box's family is loaded from, beside the add-in.
        /// </summary>
        public static string familyFile
        {
            get { return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(new Uri(typeof(GenericDistributionBox).Assembly.CodeBase).LocalPath), "Families", FamilyName + ".rfa"); }
        }

        /// <summary>
        /// Places a box of the dialog's sizes and classification at the point on the level.
        /// </summary>
        internal static FamilyInstance create(Document doc, GenericDistributionBoxVM vm, XYZ point, Level level)
        {
            using (Transaction t = new Transaction(doc, CRevString.localStr(71230, "Generic distribution box")))
            {
                t.Start();
                FamilySymbol symbol = sizedType(doc, vm);
                symbol.Activate();
                FamilyInstance box = doc.Create.NewFamilyInstance(new XYZ(point.X, point.Y, level.Elevation + millimetres(vm.Offset)), symbol, level, StructuralType.NonStructural);
                t.Commit();
                return box;
            }
        }

        /// <summary>
        /// Gives the boxes the dialog's sizes, classification and centre offset above their levels.
        /// </summary>
        internal static void update(Document doc, GenericDistributionBoxVM vm, IEnumerable<FamilyInstance> boxes)
        {
            using (Transaction t = new Transaction(doc, CRevString.localStr(71232, "Update generic distribution boxes")))
            {
                t.Start();
                FamilySymbol symbol = sizedType(doc, vm);
                foreach (FamilyInstance box in boxes)
                {
                    box.ChangeTypeId(symbol.Id);
                    LocationPoint location = (LocationPoint)box.Location;
                    double elevation = (doc.GetElement(box.LevelId) as Level)?.Elevation ?? 0.0;
                    location.Point = new XYZ(location.Point.X, location.Point.Y, elevation + millimetres(vm.Offset));
                }
                t.Commit();
            }
        }

        /// <summary>
        /// Whether the element is a placed generic distribution box.
        /// </summary>
        public static bool isBox(Autodesk.Revit.DB.Element element)
        {
            return element is FamilyInstance instance && new CRevDetailedElement(instance).PartTypeQpd == PartClassId;
        }

        /// <summary>
        /// The type of the box's sizes, made from the family's first type when there is none yet,
        /// with the dialog's classification.
        /// </summary>
        private static FamilySymbol sizedType(Document doc, GenericDistributionBoxVM vm)
        {
            Family family = ElementIter.Family(doc, FamilyName);
            if (family == null)
            {
                doc.LoadFamily(familyFile, out family);
            }
            string name = string.Format("{0:0} x {1:0} x {2:0}", vm.Length.Value, vm.Width.Value, vm.Height.Value);
            List<FamilySymbol> symbols = family.Symbols();
            FamilySymbol symbol = symbols.FirstOrDefault(s => s.Name == name) ?? (FamilySymbol)symbols[0].Duplicate(name);
            using (CElementParameters parameters = new CElementParameters(symbol))
            {
                parameters.setValue(CSharedParamId.kGenericDistributionBoxLengthP, vm.Length.Value, UnitTypeId.Millimeters);
                parameters.setValue(CSharedParamId.kGenericDistributionBoxWidthP, vm.Width.Value, UnitTypeId.Millimeters);
                parameters.setValue(CSharedParamId.kGenericDistributionBoxHeightP, vm.Height.Value, UnitTypeId.Millimeters);
            }
            if (!string.IsNullOrEmpty(vm.ClassificationGuid))
            {
                CRevClassificationHandler.updateClassificationParameters(CRevDocument.get(doc), new List<FamilySymbol> { symbol }, PartClassId, vm.ClassificationGuid,
                    true, CRevClassificationHandler.AdditionalPropsId.kCustomId3, false, new CRevOperationResult(), false);
            }
            return symbol;
        }

        private static double millimetres(double value)
        {
            return UnitUtils.ConvertToInternalUnits(value, UnitTypeId.Millimeters);
        }
    }
}
