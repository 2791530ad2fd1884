using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.RevitAPI.Common;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A duct, pipe, cable tray or conduit type and the fittings its routing preferences give.
    /// </summary>
    public class CRevCurveType
    {
        public CRevCurveType(MEPCurveType curveType)
        {
            this.curveType = curveType;
        }

        public MEPCurveType curveType { get; private set; }

        /// <summary>
        /// The curve types of the category's curves.
        /// </summary>
        public static List<CRevCurveType> curveTypes(Document document, BuiltInCategory category)
        {
            System.Type type = category == BuiltInCategory.OST_DuctCurves ? typeof(Autodesk.Revit.DB.Mechanical.DuctType) : typeof(Autodesk.Revit.DB.Plumbing.PipeType);
            return new FilteredElementCollector(document).OfClass(type).Cast<MEPCurveType>().Select(t => new CRevCurveType(t)).ToList();
        }

        /// <summary>
        /// The fitting type the routing preferences give for the group at the size; null when none.
        /// </summary>
        public Element activeFittingType(RoutingPreferenceRuleGroupType group, DimensionData size)
        {
            RoutingConditions conditions = new RoutingConditions(RoutingPreferenceErrorLevel.None);
            conditions.AppendCondition(new RoutingCondition(size.diameter));
            return curveType.Document.GetElement(curveType.RoutingPreferenceManager.GetMEPPartId(group, conditions));
        }
    }
}
