namespace Welvidor.BelviLix.Command
{
    /// <summary>
    /// Marks a command that Revit runs directly from its button, through IExternalCommand.Execute,
    /// as opposed to one run by the batch manager.
    /// </summary>
    public interface IDirectCommand
    {
    }
}
