namespace Welvidor.BelviLix.Command.Batch
{
    /// <summary>
    /// A command that a batch can run: it gives the context a batch runs it in.
    /// </summary>
    public interface IBatchCommand
    {
        BatchCommandContext GetBatchExecutionContext();
    }
}
