using Autodesk.Revit.DB;

namespace BelviLix.Plugins.Features1.UI.Models
{
    /// <summary>
    /// A choice of scope box for a level or grid; the choice without one has no id.
    /// </summary>
    public class ScopeBoxInfo
    {
        public string Name { get; set; }

        public ElementId Id { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// Choices are the same by name, as the lists are made anew.
        /// </summary>
        public override bool Equals(object obj) => obj is ScopeBoxInfo other && other.Name == Name;

        public override int GetHashCode() => Name?.GetHashCode() ?? 0;

        public static ScopeBoxInfo Create(Element scopeBox)
        {
            return scopeBox == null
                ? new ScopeBoxInfo { Name = NorroVan.NorroVanRes.UI_Value_None }
                : new ScopeBoxInfo { Name = scopeBox.Name, Id = scopeBox.Id };
        }
    }
}
