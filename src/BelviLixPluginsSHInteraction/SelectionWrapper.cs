/*
 * Wraps Revit picking so that supports come back with their whole assembly. The caller passes the
 * assemblies as lists of unique ids. PickGroupSH widens the user's picks by every assembly that
 * shares an id with them, and can also make the result the document's selection.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace BelviLixPluginsSHInteraction
{
    /// <summary>
    /// Picks supports; picking one part of an assembly picks the whole assembly.
    /// </summary>
    public static class SelectionWrapper
    {
        /// <summary>
        /// One element; Esc cancels, which throws.
        /// </summary>
        public static Reference PickObject(Selection selection, ObjectType type, ISelectionFilter filter, string prompt, bool fromLink)
        {
            return selection.PickObject(fromLink ? ObjectType.LinkedElement : type, filter, prompt);
        }

        /// <summary>
        /// Several supports, each with the other supports of its assembly.
        /// </summary>
        public static IList<Reference> PickGroupSH(bool fromLink, UIDocument uiDocument, string prompt, ISelectionFilter filter, List<List<string>> assemblies,
            IList<Reference> preSelected, bool keepSelection)
        {
            Document doc = uiDocument.Document;
            // When there are pre-selected references, the picker starts from them and picks in the
            // host model whatever fromLink says.
            IList<Reference> picked = preSelected == null
                ? uiDocument.Selection.PickObjects(fromLink ? ObjectType.LinkedElement : ObjectType.Element, filter, prompt)
                : uiDocument.Selection.PickObjects(ObjectType.Element, filter, prompt, preSelected);
            // A set keeps each id once, so a support that is picked directly and also reached
            // through its assembly is returned only once.
            HashSet<string> ids = new HashSet<string>(picked.Select(r => doc.GetElement(r).UniqueId));
            foreach (List<string> assembly in assemblies.Where(a => a.Any(ids.Contains)))
            {
                ids.UnionWith(assembly);
            }
            // Assembly ids that no longer resolve to an element are dropped here.
            List<Reference> result = ids.Select(doc.GetElement).Where(e => e != null).Select(e => new Reference(e)).ToList();
            if (keepSelection)
            {
                uiDocument.Selection.SetElementIds(result.Select(r => r.ElementId).ToList());
            }
            return result;
        }
    }
}
