/*
 * Runs part numbering for the piping domain as a Revit command. It follows the same path as the
 * HVAC command: a numbering object is built on the document and given the ids of the current
 * selection.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MCR.APP.Collections;
using MCR.API.Services;
using MCR.API.Operations.Commands;
using MCR.API.Operations.Context;
using MCR.HVAC.DTO.Parameters;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.HVAC;
using MCR.API.DTO;

namespace Welvidor.BelviLix
{
    [Transaction(TransactionMode.Manual)]
    [CommandId(CommandId.CmdPipePartNumbering)]
    [ARevDatasetDemand(false)]
    [Journaling(JournalingMode.NoCommandData)]
    public class CExtPipePartNumbering : CExtBaseCommand
    {
        public CExtPipePartNumbering()
        {
        }

        /// <summary>
        /// Numbers the parts of the selected networks, or of all, in their Mark.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            // Only the Domain value differs from the HVAC command, and the result of number
            // becomes the command's result.
            return new CRevPartNumbering(m_document, Domain.DomainPiping).number(m_uiDocument.Selection.GetElementIds());
        }
    }
}
