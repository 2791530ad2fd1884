using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace BelviLixRevitSHInteraction
{
    /// <summary>
    /// Model helpers of the support and hanger tools.
    /// </summary>
    public static class SHRevitCommon
    {
        /// <summary>
        /// The places of a family instance's MEP connectors.
        /// </summary>
        public static void GetConnectorPtList(FamilyInstance instance, ref List<XYZ> points)
        {
            points = points ?? new List<XYZ>();
            ConnectorManager manager = instance.MEPModel?.ConnectorManager;
            if (manager == null)
            {
                return;
            }
            foreach (Connector connector in manager.Connectors)
            {
                points.Add(connector.Origin);
            }
        }
    }
}
