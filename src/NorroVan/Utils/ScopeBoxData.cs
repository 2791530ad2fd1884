using System.Collections.Generic;
using Autodesk.Revit.DB;
using BelviLix.Plugins.Features1.UI.Models;

namespace NorroVan.Utils
{
    /// <summary>
    /// Gives a datum (level or grid) its scope box.
    /// </summary>
    public static class ScopeBoxData
    {
        /// <summary>
        /// The scope box of the choice's name (one of the project's, by name), else none.
        /// </summary>
        public static void SetScopeBox(Element datum, ScopeBoxInfo scopeBox, Dictionary<string, ElementId> scopeBoxIds)
        {
            Parameter parameter = datum.get_Parameter(BuiltInParameter.DATUM_VOLUME_OF_INTEREST);
            if (parameter == null || parameter.IsReadOnly)
            {
                return;
            }
            ElementId id = scopeBox?.Name != null && scopeBoxIds.TryGetValue(scopeBox.Name, out ElementId found) ? found : ElementId.InvalidElementId;
            if (parameter.AsElementId() != id)
            {
                parameter.Set(id);
            }
        }
    }
}
