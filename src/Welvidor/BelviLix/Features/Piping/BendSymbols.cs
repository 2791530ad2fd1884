using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix.Features.Piping
{
    /// <summary>
    /// Bend symbols of a floor plan: a detail component of the family Bend Symbol at each pipe
    /// elbow shown in the view; the family is loaded from Families/Bend Symbol.rfa when the
    /// project has none.
    /// </summary>
    public static class BendSymbols
    {
        public const string FamilyName = "Bend Symbol";

        /// <summary>
        /// Places a symbol at each elbow of the view that has none; the number placed.
        /// </summary>
        public static int add(Document document, View view)
        {
            List<XYZ> marked = symbols(document, view).Select(s => ((LocationPoint)s.Location).Point).ToList();
            int count = 0;
            using (Transaction transaction = new Transaction(document, CRevString.localStr(74420, "Add Bend Symbols")))
            {
                transaction.Start();
                FamilySymbol symbol = CRevModellingUtil.family(document, FamilyName).Symbols()[0];
                symbol.Activate();
                foreach (Element elbow in new FilteredElementCollector(document, view.Id).OfCategory(BuiltInCategory.OST_PipeFitting).Where(e => CRevModellingUtil.isFitting(e, PartType.Elbow)))
                {
                    XYZ point = ((LocationPoint)elbow.Location).Point;
                    if (!marked.Any(p => p.IsAlmostEqualTo(point, 1e-6)))
                    {
                        document.Create.NewFamilyInstance(point, symbol, view);
                        count++;
                    }
                }
                transaction.Commit();
            }
            return count;
        }

        /// <summary>
        /// Deletes the view's bend symbols; the number deleted.
        /// </summary>
        public static int remove(Document document, View view)
        {
            List<ElementId> ids = symbols(document, view).Select(s => s.Id).ToList();
            using (Transaction transaction = new Transaction(document, CRevString.localStr(74421, "Remove Bend Symbols")))
            {
                transaction.Start();
                if (ids.Count > 0)
                {
                    document.Delete(ids);
                }
                transaction.Commit();
            }
            return ids.Count;
        }

        private static List<FamilyInstance> symbols(Document document, View view)
        {
            return new FilteredElementCollector(document, view.Id).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(i => i.OwnerViewId == view.Id && i.Symbol?.Family?.Name == FamilyName).ToList();
        }
    }
}
