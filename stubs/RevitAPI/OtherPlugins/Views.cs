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

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        /// <summary>
        /// A view's parameters that the model file leaves out, with Revit's values for a new view: scale
        /// 1:100, medium detail, original parts, coordination discipline, no template, scope box or
        /// title, the last phase and the default phase filter. They are kept once read.
        /// </summary>
        private Parameter standardParameter(BuiltInParameter bip)
        {
            if (!(this is View) || Document == null) return null;
            ElementId none = ElementId.InvalidElementId;
            object value;
            switch (bip)
            {
                case BuiltInParameter.VIEW_SCALE: case BuiltInParameter.VIEW_SCALE_PULLDOWN_METRIC: value = 100; break;
                case BuiltInParameter.VIEW_DETAIL_LEVEL: value = 2; break;
                case BuiltInParameter.VIEW_PARTS_VISIBILITY: value = 1; break;
                case BuiltInParameter.VIEW_DISCIPLINE: value = 4095; break;
                case BuiltInParameter.VIEW_DESCRIPTION: value = ""; break;
                case BuiltInParameter.VIEW_TEMPLATE: case BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP: value = none; break;
                case BuiltInParameter.VIEW_PHASE: value = Document.m_elements.Values.OfType<Phase>().LastOrDefault()?.Id ?? none; break;
                case BuiltInParameter.VIEW_PHASE_FILTER: value = Document.m_elements.Values.OfType<PhaseFilter>().FirstOrDefault(f => f.IsDefault)?.Id ?? none; break;
                default: return null;
            }
            return SetBuiltIn(bip, value);
        }
    }
}
