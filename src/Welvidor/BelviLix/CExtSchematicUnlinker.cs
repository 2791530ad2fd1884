/*
 * Clears schematic links for elements taken from the current selection or picked by the user,
 * limited by the link helper's linked check. Every element is unlinked inside one transaction, and
 * the command reports whether any element was handled.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using MCREV;
using MCREV_API;
using MCREV_Electrical;
using Welvidor.BelviLix.Common;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.GUI.Utilities;
using Welvidor.BelviLix.GUI.ViewModels;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitAPI.Selection;
using WPFAPI.Exception;
using RevitCommonUtils;
using Welvidor.BelviLix.ReferenceXMLModel.GroupItems;
using Welvidor.RevitCommonUtils;
using Welvidor.RevitAPI.Exception;
using Welvidor.Utilities;
using System.Security.Cryptography;

namespace Welvidor.BelviLix
{
    //! Unlinker for schematic views
    [Journaling( JournalingMode.UsingCommandData )]
    [Transaction( TransactionMode.Manual )]
    [CommandId( CommandId.cmd_unlinker )]
    [ARevDatasetDemandAttribute( false )]
    [ARevValidViewTypeAttribute( new ViewType[] {
        ViewType.FloorPlan,
        ViewType.CeilingPlan,
        ViewType.EngineeringPlan,
        ViewType.AreaPlan,
        ViewType.Elevation,
        ViewType.Section,
        ViewType.Legend,
        ViewType.Detail,
        ViewType.DraftingView,
        ViewType.ThreeD
    } )]

    public class CExtSchematicUnlinker :
        CExtBaseCommand
    {
        /// <summary>
        /// Ends the links of the selected or picked elements: a symbol's own, a model element's
        /// symbols'.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            // The linked check is the filter given to the selection helper, so elements without a
            // link are not offered for picking.
            List<Element> elements = CRevSchematicLink.selectedOrPicked(m_uiDocument, CRevSchematicLink.isLinked, "Pick the linked symbols or model elements to unlink", true);
            using (Transaction t = new Transaction(m_document, "Unlink"))
            {
                t.Start();
                // Each element is unlinked on its own. The helper decides what to clear, whether
                // the element is a symbol or a model element.
                elements.ForEach(e => CRevSchematicLink.unlink(e));
                t.Commit();
            }
            // An empty list commits an empty transaction and returns false.
            return elements.Count > 0;
        }
    }
}
