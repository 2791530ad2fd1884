using System;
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

        /// <summary>
        /// The longest reducer the type may join the sizes with: the longest Length of the transition
        /// types its routing preferences list, a type without one as long as a reducer that tapers by
        /// 15 degrees a side; the same when the type lists none.
        /// </summary>
        public double maxReducerSpace(DimensionData size1, DimensionData size2)
        {
            double change = size1.diameter > 0 && size2.diameter > 0 ? Math.Abs(size1.diameter - size2.diameter)
                : Math.Max(Math.Abs(side(size1, true) - side(size2, true)), Math.Abs(side(size1, false) - side(size2, false)));
            double tapered = change / 2 / Math.Tan(15 * Math.PI / 180);
            RoutingPreferenceManager preferences = curveType.RoutingPreferenceManager;
            IEnumerable<double> lengths = Enumerable.Range(0, preferences.GetNumberOfRules(RoutingPreferenceRuleGroupType.Transitions))
                .Select(i => curveType.Document.GetElement(preferences.GetRule(RoutingPreferenceRuleGroupType.Transitions, i).MEPPartId)?.LookupParameter("Length"))
                .Select(length => length == null ? tapered : length.AsDouble());
            return lengths.DefaultIfEmpty(tapered).Max();
        }

        /// <summary>
        /// The longest reducer between the size and the curve's.
        /// </summary>
        public double maxReducerSpace(DimensionData size, CRevCurveElement curve)
        {
            return maxReducerSpace(size, curve.endConnectors.connectorAt(0).size);
        }

        private static double side(DimensionData size, bool width)
        {
            return size.diameter > 0 ? size.diameter : width ? size.width : size.height;
        }
    }
}
