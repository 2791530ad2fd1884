namespace NorroVan.Utils
{
    /// <summary>
    /// Lets the space boundary lines commit over warnings (lines that overlap others), as the
    /// wizard's other changes do.
    /// </summary>
    public class CreateSpaceFailuresPreProcessor : AdminToolsFailuresPreProcessor
    {
    }
}
