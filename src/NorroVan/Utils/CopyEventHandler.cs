using Autodesk.Revit.DB;

namespace NorroVan.Utils
{
    /// <summary>
    /// Copies into the project keep the project's types where the names are the same.
    /// </summary>
    public class CopyEventHandler : IDuplicateTypeNamesHandler
    {
        public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
        {
            return DuplicateTypeAction.UseDestinationTypes;
        }
    }
}
