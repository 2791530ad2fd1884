using System.Collections.Generic;
using Autodesk.Revit.DB;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A Revit property of an element type, read through the built-in parameter that holds it.
    /// </summary>
    public class CRevProperty
    {
        public CRevProperty(CRvtProperty.Id id, CRevElementType elementType)
        {
            m_id = id;
            m_elementType = elementType;
        }

        /// <summary>
        /// The type's parameter that holds the property; null when the type has none.
        /// </summary>
        public Parameter parameter()
        {
            BuiltInParameter id;
            return sm_parameters.TryGetValue(m_id, out id) ? m_elementType.elementType.get_Parameter(id) : null;
        }

        private static readonly Dictionary<CRvtProperty.Id, BuiltInParameter> sm_parameters = new Dictionary<CRvtProperty.Id, BuiltInParameter>
        {
            [CRvtProperty.Id.TypeName] = BuiltInParameter.ALL_MODEL_TYPE_NAME,
            [CRvtProperty.Id.Manufacturer] = BuiltInParameter.ALL_MODEL_MANUFACTURER,
            [CRvtProperty.Id.Model] = BuiltInParameter.ALL_MODEL_MODEL,
            [CRvtProperty.Id.Description] = BuiltInParameter.ALL_MODEL_DESCRIPTION
        };

        private readonly CRvtProperty.Id m_id;

        private readonly CRevElementType m_elementType;
    }
}
