/*
 * Swaps the types of duct and duct fitting instances for another type of the project, in one
 * transaction. Types are split by CRevDetailedElement.isNonDataset3rdPartyProduct: an instance is
 * changed only when its own type passes that test, and its new type is taken only from the types
 * that fail it. Ducts match on shape, fittings on category and part type. A dialog then reports
 * how many instances were changed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Access;
using Welvidor.BelviLix.Access.WebService;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Data;
using Welvidor.BelviLix.Log;
using Welvidor.Common.Data.ProductData;
using Welvidor.BelviLix.Features.Common.Utils;
using Welvidor.BelviLix.MEPProject;
using Welvidor.BelviLix.MEPProject.Loader;
using Welvidor.BelviLix.MEPProject.ProductFinder;
using Welvidor.BelviLix.MEPProject.ProductFinder.Matchers;
using Welvidor.BelviLix.MEPProject.ProductUpdater;
using Welvidor.BelviLix.Updater;
using Welvidor.RevitAPI.Common.ProductData;
using Welvidor.RevitAPI.MEPProject.ProductUpdater;
using Welvidor.BelviLix.UI;
using Welvidor.RevitAPI.MEPProject.ProductFinder.Matchers;
using Welvidor.BelviLix.MEPProject.ProductFinder.Data;
using Welvidor.RevitAPI.Element;
using Welvidor.BelviLix.MEPProject.ProductUpdater.Validation;
using Revit.Async;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Product model updater command for ductwork: the generic ducts and duct fittings, whose type
    /// names no manufacturer, take a product type of the project that does: a duct type of the same
    /// shape, a fitting type of the same category and part type.
    /// </summary>
    [ARevDatasetDemand(false)]
    [ARevVirtualDbCategories(4)]
    [Journaling(JournalingMode.UsingCommandData)]
    [Transaction(TransactionMode.Manual)]
    [CommandId(CommandId.DuctProductionModelUpdaterNew)]
    public class CExtDuctProductionModelUpdaterNew : CExtBaseCommand
    {
        private protected override bool performCommandTasks()
        {
            List<Element> elements = new FilteredElementCollector(m_document).WherePasses(new ElementMulticategoryFilter(new[] { BuiltInCategory.OST_DuctCurves, BuiltInCategory.OST_DuctFitting })).WhereElementIsNotElementType().ToList();
            List<ElementType> products = new FilteredElementCollector(m_document).WhereElementIsElementType().Cast<ElementType>().Where(t => !new CRevDetailedElement(t).isNonDataset3rdPartyProduct()).ToList();
            int updated = 0;
            // All type changes share this one transaction and are committed together after the
            // loop.
            using (Transaction transaction = new Transaction(m_document, CRevString.localStr(74490, "Product Model Updater")))
            {
                transaction.Start();
                foreach (Element element in elements)
                {
                    ElementType type = m_document.GetElement(element.GetTypeId()) as ElementType;
                    // Elements without a type, or whose type fails the test, are left as they are.
                    if (type == null || !new CRevDetailedElement(type).isNonDataset3rdPartyProduct())
                    {
                        continue;
                    }
                    // The first match in collector order wins when several types fit. An element
                    // that is not a Duct has its type cast to FamilySymbol.
                    ElementType product = products.FirstOrDefault(p => element is Duct ? p is DuctType d && d.Shape == ((DuctType)type).Shape
                        : p is FamilySymbol s && s.Category?.Id == element.Category.Id && partType(s) == partType((FamilySymbol)type));
                    // With no matching type the element keeps its type and is not counted.
                    if (product != null)
                    {
                        element.ChangeTypeId(product.Id);
                        updated++;
                    }
                }
                transaction.Commit();
            }
            // The total counts every collected element, skipped ones included: 10 collected with 3
            // changed reads "3 of 10".
            TaskDialog.Show("BelviLix", string.Format(CRevString.localStr(74491, "{0} of {1} ducts and duct fittings now have a product type."), updated, elements.Count));
            return true;
        }

        /// <summary>
        /// The part type its family gives a fitting type.
        /// </summary>
        private static int partType(FamilySymbol symbol)
        {
            // Gives -1 when the family or parameter is missing, so two types that both lack it
            // compare equal and match each other.
            return symbol.Family?.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE)?.AsInteger() ?? -1;
        }
    }
}
