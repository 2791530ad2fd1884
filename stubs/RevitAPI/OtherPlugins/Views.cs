// Revit's stand-in: what the view manager, the selected view and the project wizard read of views,
// view types, phases and phase filters.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class PhaseFilter : Element
    {
        /// <summary>
        /// The filter a new view gets ("Show All" in a new project); the model file marks it with `props.isDefault`.
        /// </summary>
        public bool IsDefault => m_props.TryGetValue("isDefault", out object d) && (bool)d;
    }

    public partial class ViewFamilyType
    {
        /// <summary>
        /// The template a new view of the type gets (`props.defaultTemplate`).
        /// </summary>
        public ElementId DefaultTemplateId => m_props.TryGetValue("defaultTemplate", out object t) ? new ElementId(System.Convert.ToInt64(t)) : ElementId.InvalidElementId;
    }

    public partial class View
    {
        /// <summary>
        /// The view a dependent view belongs to (`props.primary`).
        /// </summary>
        public bool CropBoxVisible
        {
            get => m_props.TryGetValue("cropBoxVisible", out object v) && (bool)v;
            set { Document?.checkModifiable(); m_props["cropBoxVisible"] = value; Document?.markModified(this); }
        }

        public ElementId GetPrimaryViewId() => m_props.TryGetValue("primary", out object p) ? new ElementId(System.Convert.ToInt64(p)) : ElementId.InvalidElementId;

        /// <summary>
        /// A template's parameters (`props.templateParameters`, parameter names): those it controls and
        /// those it leaves to the views (`props.nonControlled`).
        /// </summary>
        public IList<ElementId> GetTemplateParameterIds() => templateIds("templateParameters").Concat(templateIds("nonControlled")).ToList();

        public ICollection<ElementId> GetNonControlledTemplateParameterIds() => templateIds("nonControlled");

        private List<ElementId> templateIds(string key)
            => m_props.TryGetValue(key, out object names) && names is List<object> list
                ? list.Select(n => get_Parameter((BuiltInParameter)System.Enum.Parse(typeof(BuiltInParameter), (string)n))?.Id).Where(i => i != null).ToList()
                : new List<ElementId>();
    }
}
