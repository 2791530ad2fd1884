/*
 * Updates existing generic distribution boxes. It takes the boxes in the current selection or, if
 * there are none, asks the user to pick some. The dialog is then seeded from the first box's type,
 * and the accepted values are applied to every box. The window is shared with the create command
 * through its showWindow.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;
using Welvidor.BelviLix.Features.Common;
using Welvidor.BelviLix.Features.Electrical;
using Welvidor.BelviLix.ViewModels;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Update generic distribution box.
    /// </summary>
    [ARevDatasetDemand(false),
    Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
    Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.NoCommandData),
    Command.CommandId(Command.CommandId.RevitMElUpdateDistributionBoxCommand)]
    public class CExtUpdateGenericDistributionBox : CExtBaseCommand
    {
        /// <summary>
        /// The selected boxes, or the ones the user picks, take the sizes, height and
        /// classification the user gives; the first box's sizes come first.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            // Elements that are not boxes are dropped, so a mixed selection still yields its
            // boxes.
            List<FamilyInstance> boxes = m_uiDocument.Selection.GetElementIds().Select(m_document.GetElement).Where(GenericDistributionBox.isBox).Cast<FamilyInstance>().ToList();
            if (boxes.Count == 0)
            {
                // The filter lets the user pick only elements that pass isBox; cancelling this
                // pick throws instead of returning.
                boxes = m_uiDocument.Selection.PickObjects(ObjectType.Element, new ElementPredicateFilter(GenericDistributionBox.isBox), CRevString.localStr(71236, "Select the distribution boxes to update"))
                    .Select(r => (FamilyInstance)m_document.GetElement(r)).ToList();
            }
            // Keeps boxes[0] below from running on an empty list.
            if (boxes.Count == 0)
            {
                return false;
            }
            GenericDistributionBoxVM vm = new GenericDistributionBoxVM(m_document, m_uiDocument, GenericDistributionBox.PartClassId);
            // Only the first box's type suggests dimensions, and every box then gets the same
            // dialog values.
            vm.SetReferencedDimensionValues(new CRevDetailedElement(boxes[0].Symbol));
            if (!CExtCreateGenericDistributionBox.showWindow(vm))
            {
                return false;
            }
            vm.HasPreviousSessionElevations = true;
            GenericDistributionBox.update(m_document, vm, boxes);
            return true;
        }
    }
}
