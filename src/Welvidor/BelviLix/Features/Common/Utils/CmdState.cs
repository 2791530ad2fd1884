namespace Welvidor.BelviLix.Features.Common.Utils
{
    /// <summary>
    /// What a modeless tool's window has asked of the command loop.
    /// </summary>
    public enum CmdState
    {
        wait,
        ok,
        cancel,
        zoom,
        viewChanged,
        confChanged,
        newAlignment
    }
}
