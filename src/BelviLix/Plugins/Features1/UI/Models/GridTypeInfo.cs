namespace BelviLix.Plugins.Features1.UI.Models
{
    /// <summary>
    /// A grid type to choose: its name and its id's value.
    /// </summary>
    public class GridTypeInfo
    {
        public string TypeName { get; set; }

        public long Code { get; set; }
    }
}
