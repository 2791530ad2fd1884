namespace NorroVan.Models
{
    /// <summary>
    /// Further data a view manager row may carry; the rows in use carry none.
    /// </summary>
    public class McExtendInfo
    {
    }
}
