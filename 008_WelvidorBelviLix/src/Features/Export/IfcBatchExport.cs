namespace Welvidor.BelviLix.Features.Export
{
    /// <summary>
    /// The IFC batch export; its attributes are the environment demands of the command that starts it.
    /// </summary>
    public class IfcBatchExport
    {
    }
}
