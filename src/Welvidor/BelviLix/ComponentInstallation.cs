namespace Welvidor.BelviLix
{
    /// <summary>
    /// How a component is installed; the component commands that would name the ways are not in
    /// this version.
    /// </summary>
    public enum ComponentInstallation
    {
    }
}
