using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A duct or flex duct type.
    /// </summary>
    public class CRevDuctType : CRevCurveType
    {
        public CRevDuctType(MEPCurveType curveType) : base(curveType)
        {
        }

        /// <summary>
        /// The duct types (OST_DuctCurves) or flex duct types (OST_FlexDuctCurves) of the profile.
        /// </summary>
        public static List<CRevDuctType> ductTypes(Document document, BuiltInCategory category, ConnectorProfileType profile)
        {
            System.Type type = category == BuiltInCategory.OST_FlexDuctCurves ? typeof(FlexDuctType) : typeof(DuctType);
            return new FilteredElementCollector(document).OfClass(type).Cast<MEPCurveType>().Where(t => t.Shape == profile).Select(t => new CRevDuctType(t)).ToList();
        }
    }
}
