using System;

namespace Welvidor.BelviLix.Command.Batch
{
    /// <summary>
    /// Registers a command for batch runs under a fixed id; OptionsRequired tells whether the batch must
    /// ask the command's options before it runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class BatchableCommandAttribute : Attribute
    {
        public BatchableCommandAttribute(string id, CommandId commandId)
        {
            this.id = new Guid(id);
            this.commandId = commandId;
        }

        public Guid id { get; }

        public CommandId commandId { get; }

        public bool OptionsRequired { get; set; }
    }
}
