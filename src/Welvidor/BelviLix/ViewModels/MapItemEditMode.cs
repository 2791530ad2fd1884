namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// How a parameter mapping is opened for editing: a new one, a new one copied from another,
    /// or an existing one.
    /// </summary>
    public enum MapItemEditMode
    {
        New,
        NewCopy,
        Edit
    }
}
