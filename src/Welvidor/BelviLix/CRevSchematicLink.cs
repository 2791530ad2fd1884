using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.Features.Common;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Links between the symbols of a schematic and the model elements they stand for. A symbol is
    /// an element with the schematic link parameter, which holds the unique id of its model element
    /// (or of a group of devices), or nothing; a model element may have symbols in several views.
    /// </summary>
    public static class CRevSchematicLink
    {
        public static bool isSymbol(Element element)
        {
            return element.LookupParameter(CParamDefs.name(CSharedParamId.SchematicLinkParamId)) != null;
        }

        /// <summary>
        /// The unique id the symbol links to; empty when it links to nothing.
        /// </summary>
        public static string linkOf(Element symbol)
        {
            string uniqueId = "";
            CElementParameters.tryGetValue(symbol, CSharedParamId.SchematicLinkParamId, ref uniqueId);
            return uniqueId ?? "";
        }

        /// <summary>
        /// The model element the symbol links to, or null.
        /// </summary>
        public static Element linkedElement(Element symbol)
        {
            string uniqueId = linkOf(symbol);
            return uniqueId.Length == 0 ? null : symbol.Document.GetElement(uniqueId);
        }

        /// <summary>
        /// The symbols of the document that link to the element.
        /// </summary>
        public static List<Element> symbolsOf(Element element)
        {
            return symbols(element.Document).Where(s => linkOf(s) == element.UniqueId).ToList();
        }

        /// <summary>
        /// What the element is linked with: a symbol's model element, or a model element's symbols.
        /// </summary>
        public static List<Element> partners(Element element)
        {
            if (isSymbol(element))
            {
                Element linked = linkedElement(element);
                return linked == null ? new List<Element>() : new List<Element> { linked };
            }
            return symbolsOf(element);
        }

        public static bool isLinked(Element element)
        {
            return partners(element).Count > 0;
        }

        /// <summary>
        /// The model element a symbol links to, or the element itself when it is a model element
        /// (placed in the model, of a category); else null.
        /// </summary>
        public static Element modelElementOf(Element element)
        {
            Element model = isSymbol(element) ? linkedElement(element) : element;
            return model != null && !model.ViewSpecific && !(model is ElementType) && !(model is View) && model.Category != null ? model : null;
        }

        /// <summary>
        /// The symbols of the document that link to an element it no longer holds.
        /// </summary>
        public static List<Element> brokenSymbols(Document document)
        {
            return symbols(document).Where(s => linkOf(s).Length > 0 && linkedElement(s) == null).ToList();
        }

        public static void setLink(Element symbol, string uniqueId)
        {
            using (CElementParameters parameters = new CElementParameters(symbol))
            {
                parameters.setValue<String>(CSharedParamId.SchematicLinkParamId, uniqueId);
            }
        }

        /// <summary>
        /// Ends the links of a symbol, or of the symbols of a model element; the number ended.
        /// </summary>
        public static int unlink(Element element)
        {
            List<Element> linked = isSymbol(element) ? (linkOf(element).Length > 0 ? new List<Element> { element } : new List<Element>()) : symbolsOf(element);
            linked.ForEach(s => setLink(s, ""));
            return linked.Count;
        }

        /// <summary>
        /// The object an element belongs to: its model element with all the symbols of it, or an
        /// unlinked symbol alone.
        /// </summary>
        public static List<Element> objectOf(Element element)
        {
            Element model = isSymbol(element) ? linkedElement(element) : element;
            List<Element> all = model == null ? new List<Element> { element } : symbolsOf(model).Prepend(model).ToList();
            return all.Contains(element) ? all : all.Append(element).ToList();
        }

        /// <summary>
        /// The selected elements that pass the test, else those the user picks (or the one, when
        /// not several).
        /// </summary>
        public static List<Element> selectedOrPicked(UIDocument uiDocument, Func<Element, bool> test, string prompt, bool several)
        {
            Document document = uiDocument.Document;
            List<Element> selected = uiDocument.Selection.GetElementIds().Select(document.GetElement).Where(test).ToList();
            if (selected.Count > 0)
            {
                return selected;
            }
            if (!several)
            {
                return new List<Element> { document.GetElement(uiDocument.Selection.PickObject(ObjectType.Element, new ElementPredicateFilter(test), prompt)) };
            }
            return uiDocument.Selection.PickObjects(ObjectType.Element, new ElementPredicateFilter(test), prompt).Select(document.GetElement).ToList();
        }

        private static IEnumerable<Element> symbols(Document document)
        {
            return new FilteredElementCollector(document).WhereElementIsNotElementType().Where(isSymbol);
        }
    }
}
