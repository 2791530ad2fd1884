using Autodesk.Revit.UI;
using Welvidor.BelviLix.Interfaces;

namespace Welvidor.BelviLix.Command.Batch
{
    /// <summary>
    /// What a batch needs to run a command: the command, the file its run is logged to and the
    /// environment it demands.
    /// </summary>
    public class BatchCommandContext
    {
        public BatchCommandContext(IExternalCommand command, string logFile, IRevEnvironmentDemandProvider environmentDemands)
        {
            this.command = command;
            this.logFile = logFile;
            this.environmentDemands = environmentDemands;
        }

        public IExternalCommand command { get; }

        public string logFile { get; }

        public IRevEnvironmentDemandProvider environmentDemands { get; }
    }
}
