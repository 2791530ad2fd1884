using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace SelvaLin
{
    /// <summary>
    /// Picks placed generic AHUs: instances that keep GAHU data.
    /// </summary>
    public static class GAHUUtility
    {
        private class GAHUFilter : ISelectionFilter
        {
            public bool AllowElement(Element elem) => elem is FamilyInstance instance && instance.LookupParameter(GAHUPredefined.AHUDataStr) != null;

            public bool AllowReference(Reference reference, XYZ position) => false;
        }

        /// <summary>
        /// The units the user picks; null when the user cancels.
        /// </summary>
        public static List<FamilyInstance> PickGAHUs(UIDocument uiDoc, string prompt)
        {
            try
            {
                return uiDoc.Selection.PickObjects(ObjectType.Element, new GAHUFilter(), prompt).Select(r => uiDoc.Document.GetElement(r) as FamilyInstance).ToList();
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return null;
            }
        }

        /// <summary>
        /// The unit the user picks; null when the user cancels.
        /// </summary>
        public static FamilyInstance PickSingleGAHU(UIDocument uiDoc, string prompt)
        {
            try
            {
                return uiDoc.Document.GetElement(uiDoc.Selection.PickObject(ObjectType.Element, new GAHUFilter(), prompt)) as FamilyInstance;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return null;
            }
        }

        /// <summary>
        /// The unit's family is its own: no other instance uses it.
        /// </summary>
        public static bool IsUniqueFamilyInstance(FamilyInstance instance)
        {
            ElementId familyId = instance.Symbol?.Family?.Id;
            return familyId != null && new FilteredElementCollector(instance.Document).OfClass(typeof(FamilyInstance)).OfType<FamilyInstance>()
                .Count(i => i.Symbol?.Family?.Id == familyId) == 1;
        }
    }
}
