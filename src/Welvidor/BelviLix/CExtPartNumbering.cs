/*
 * Runs part numbering for the HVAC domain as a Revit command. The command base calls
 * performCommandTasks, which builds a numbering object on the document and hands it the element
 * ids of the current selection.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.HVAC;
using MCR.APP.Collections;
using MCR.API.Services;
using MCR.API.Operations.Commands;
using MCR.API.Operations.Context;
using MCR.HVAC.DTO.Parameters;
using MCR.API.DTO;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Manual transaction mode leaves opening any transaction to the code called from this command.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [CommandId(CommandId.CmdPartNumbering)]
    [ARevDatasetDemand(false)]
    [Journaling(JournalingMode.NoCommandData)]
    public class CExtPartNumbering : CExtBaseCommand
    {
        public CExtPartNumbering()
        {

        }

        /// <summary>
        /// Numbers the parts of the selected networks, or of all, in their Mark.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            // The selection ids are passed as they are, and the command succeeds exactly when
            // number returns true.
            return new CRevPartNumbering(m_document, Domain.DomainHvac).number(m_uiDocument.Selection.GetElementIds());
        }
    }
}
