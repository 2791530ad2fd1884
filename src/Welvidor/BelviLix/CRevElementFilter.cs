namespace Welvidor.BelviLix
{
    /// <summary>
    /// The elements an add-component command lets the user pick as its target.
    /// </summary>
    public abstract class CRevElementFilter
    {
    }
}
