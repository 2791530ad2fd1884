using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The properties of a product, shown in a dialog: the parameters of the product and of its type
    /// that have a value, as "name: value" in name order. Its cloud properties are its product data,
    /// the shared parameters, leaving out those of an application (named with its name first).
    /// </summary>
    public static class CRevProductProperties
    {
        /// <summary>
        /// Shows the properties of the selected product, or of the one the user picks, titled; with
        /// excludedApp, its cloud properties.
        /// </summary>
        public static void show(UIDocument uiDocument, String title, String excludedApp)
        {
            Element product = uiDocument.Selection.GetElementIds().Select(id => uiDocument.Document.GetElement(id)).OfType<FamilyInstance>().FirstOrDefault()
                ?? uiDocument.Document.GetElement(uiDocument.Selection.PickObject(ObjectType.Element, "Select a product"));
            FamilySymbol symbol = uiDocument.Document.GetElement(product.GetTypeId()) as FamilySymbol;
            TaskDialog.Show(title, (symbol == null ? product.Name : symbol.FamilyName + ": " + symbol.Name) + "\n" + String.Join("\n", properties(product, excludedApp)));
        }

        /// <summary>
        /// The product's properties, or with excludedApp its cloud properties.
        /// </summary>
        public static List<String> properties(Element product, String excludedApp)
        {
            Element type = product.Document.GetElement(product.GetTypeId());
            return product.Parameters.Cast<Parameter>().Concat(type == null ? Enumerable.Empty<Parameter>() : type.Parameters.Cast<Parameter>())
                .Where(p => p.HasValue && (excludedApp == null || p.IsShared && !p.Definition.Name.StartsWith(excludedApp, StringComparison.OrdinalIgnoreCase)))
                .Select(p => p.Definition.Name + ": " + p.AsValueString()).OrderBy(line => line, StringComparer.OrdinalIgnoreCase).ToList();
        }
    }
}
