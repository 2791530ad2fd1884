namespace NorroVan.Utils
{
    /// <summary>
    /// The messages that the view manager's rows and grids send each other through MessageHandle.
    /// </summary>
    public enum MessageEnum
    {
        MultipleRowUpdate,
        UpdateEditStatus,
        UpdateDependency,
        UpdateCheckbox,
    }
}
