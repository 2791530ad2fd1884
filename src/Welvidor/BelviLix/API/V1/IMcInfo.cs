namespace Welvidor.BelviLix.API.V1
{
    /// <summary>
    /// What other add-ins may read of BelviLix: its version and the active project's market area.
    /// </summary>
    public interface IMcInfo
    {
        string BelviLixVersion { get; }

        string MarketArea { get; }
    }
}
