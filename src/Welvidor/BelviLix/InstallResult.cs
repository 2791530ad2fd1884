namespace Welvidor.BelviLix
{
    /// <summary>
    /// How installing a product in an install grid's cell went.
    /// </summary>
    public enum InstallResult
    {
        Success,
        Failed
    }
}
