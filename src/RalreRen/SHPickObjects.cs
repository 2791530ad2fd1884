using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace RalreRen
{
    /// <summary>
    /// Picks several elements; the mouse handlers keep where a drag started and whether the mouse
    /// has moved since, which tells a window pick from clicks.
    /// </summary>
    public static class SHPickObjects
    {
        /// <summary>
        /// Where the button went down, while it is down.
        /// </summary>
        public static Point? DragStart { get; private set; }

        /// <summary>
        /// Whether the mouse moved with the button down since the last press.
        /// </summary>
        public static bool Dragged { get; private set; }

        public static void PickMouseDownEventHandler(object sender, MouseEventArgs e)
        {
            DragStart = e.Location;
            Dragged = false;
        }

        public static void PickMouseMoveEventHandler(object sender, MouseEventArgs e)
        {
            Dragged |= DragStart.HasValue && e.Button != MouseButtons.None;
        }

        public static void PickMouseUpEventHandler(object sender, MouseEventArgs e)
        {
            DragStart = null;
        }

        /// <summary>
        /// The host elements the filter allows, the preselected ones kept; the user ends with Finish
        /// and cancels with Esc.
        /// </summary>
        public static IList<Reference> PickObjects(UIDocument uiDocument, string message, ISelectionFilter hostFilter, ISelectionFilter linkFilter, IList<Reference> preSelected)
        {
            return preSelected == null
                ? uiDocument.Selection.PickObjects(ObjectType.Element, hostFilter, message)
                : uiDocument.Selection.PickObjects(ObjectType.Element, hostFilter, message, preSelected);
        }
    }
}
