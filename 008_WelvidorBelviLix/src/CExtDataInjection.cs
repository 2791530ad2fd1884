namespace Welvidor.BelviLix
{
    /// <summary>
    /// Base of the commands that inject product data into the elements of their categories, in one
    /// transaction named by transactionText.
    /// </summary>
    public abstract class CExtDataInjection : CExtBaseCommand
    {
        private protected abstract string transactionText { get; }

        private protected override bool performCommandTasks()
        {
            return CommandNotImplemented.notify(transactionText);
        }
    }
}
