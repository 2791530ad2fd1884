namespace Welvidor.BelviLix.Interfaces
{
    /// <summary>
    /// Data that a data injection command injects into the elements it updates.
    /// </summary>
    public interface IRevMCInjectable
    {
    }
}
