namespace Welvidor.BelviLix
{
    /// <summary>
    /// A component an add-component command installs: whether its size is locked.
    /// </summary>
    public class CRevComponent
    {
        public bool sizeLock { get; set; }
    }
}
