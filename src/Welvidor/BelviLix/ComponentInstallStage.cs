namespace Welvidor.BelviLix
{
    /// <summary>
    /// The stage a component installation is at; the component commands that would name the
    /// stages are not in this version.
    /// </summary>
    public enum ComponentInstallStage
    {
    }
}
