using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Selects elements that pass every rule of its filter: from what is selected already, or by a
    /// pick, with the status bar tip as the prompt.
    /// </summary>
    public class CRevSelection : System.IDisposable
    {
        public CRevSelection(UIDocument uiDoc)
        {
            m_uiDoc = uiDoc;
        }

        public CRevSelectionFilter filter { get; } = new CRevSelectionFilter();

        public string statusBarTip { get; set; } = string.Empty;

        /// <summary>
        /// Adds the selected elements that the filter allows.
        /// </summary>
        public void checkPreSelection(List<Element> elements)
        {
            elements.AddRange(m_uiDoc.Selection.GetElementIds().Select(m_uiDoc.Document.GetElement).Where(e => e != null && filter.AllowElement(e)));
        }

        /// <summary>
        /// The element the user picks, with the point and reference of the pick; null when the user
        /// cancels.
        /// </summary>
        public Element selectElementSmart(ref XYZ point, ref Reference reference)
        {
            try
            {
                reference = m_uiDoc.Selection.PickObject(ObjectType.Element, filter, statusBarTip);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return null;
            }
            point = reference.GlobalPoint;
            return m_uiDoc.Document.GetElement(reference);
        }

        /// <summary>
        /// The one selected element the filter allows, when preselection counts; else the element
        /// the user picks, or null when the user cancels.
        /// </summary>
        public Element selectElement(bool usePreSelection, string prompt)
        {
            List<Element> selected = new List<Element>();
            if (usePreSelection)
            {
                checkPreSelection(selected);
                if (selected.Count == 1)
                {
                    return selected[0];
                }
            }
            statusBarTip = prompt;
            XYZ point = null;
            Reference reference = null;
            return selectElementSmart(ref point, ref reference);
        }

        public void Dispose()
        {
        }

        private readonly UIDocument m_uiDoc;
    }
}
