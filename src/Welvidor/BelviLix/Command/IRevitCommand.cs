namespace Welvidor.BelviLix.Command
{
    /// <summary>
    /// A BelviLix command: Run carries out its work and tells whether it succeeded.
    /// </summary>
    public interface IRevitCommand
    {
        bool Run();
    }
}
