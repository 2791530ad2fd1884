/*
 * Links two piping connection nodes that the user picks, through ConnectionNodeLink.
 */
using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Features.Common;

namespace Welvidor.BelviLix
{
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [CommandId(Command.CommandId.CmdNodeLinkPipe)]
  [ARevIgnoreViewChecking(false)]
  [ARevDatasetDemand(false)]
  public class CExtConnectionNodePipeLink : CExtBaseCommand
  {
    /// <summary>
    /// Links the two piping connection nodes the user picks.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      // Same as the electrical command, apart from the piping domain.
      return new ConnectionNodeLink(Domain.DomainPiping).linkPicked(m_uiDocument);
    }
  }
}
