using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Update VAV zones
    /// </summary>
    [ARevDatasetDemand(false),
    ARevValidViewType(ViewType.FloorPlan, ViewType.ThreeD, ViewType.CeilingPlan, ViewType.Elevation, ViewType.Section),
    Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
    Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.NoCommandData),
    Command.CommandId(Command.CommandId.RevitMVentVAVZonesCommand)]
    public class CExtVAVZones : CExtBaseCommand
    {
        /// <summary>
        /// A VAV unit is a duct accessory of a family named VAV; its zone is the air terminals
        /// its outlet (its connector of flow direction Out, else its second) feeds. Each terminal
        /// takes the unit's mark as its zone, and the unit the sum of their flows.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            List<FamilyInstance> units = new FilteredElementCollector(m_document).OfCategory(BuiltInCategory.OST_DuctAccessory).OfType<FamilyInstance>()
                .Where(i => i.Symbol?.Family?.Name.IndexOf("VAV", StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            using (Transaction transaction = new Transaction(m_document, CRevString.localStr(74480, "Update VAV Zones")))
            {
                transaction.Start();
                foreach (FamilyInstance unit in units)
                {
                    List<Connector> connectors = CRevElement.connectors(unit);
                    Connector outlet = connectors.FirstOrDefault(c => c.Direction == FlowDirectionType.Out) ?? connectors[1];
                    Connector inlet = connectors.First(c => c != outlet);
                    List<Element> terminals = CRevBranch.network(unit, inlet).Where(e => e.Category?.BuiltInCategory == BuiltInCategory.OST_DuctTerminal).ToList();
                    string zone = unit.get_Parameter(BuiltInParameter.ALL_MODEL_MARK)?.AsString() ?? unit.Id.ToString();
                    foreach (Element terminal in terminals)
                    {
                        terminal.LookupParameter(CParamDefs.name(CSharedParamId.sharedparam_vav_zone))?.Set(zone);
                    }
                    unit.LookupParameter(CParamDefs.name(CSharedParamId.sharedparam_flow))?.Set(terminals.Sum(t => CRevElement.connectors(t).Sum(c => c.Flow)));
                }
                transaction.Commit();
            }
            return true;
        }
    }
}
