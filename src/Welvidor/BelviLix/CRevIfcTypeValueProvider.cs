using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The IFC types a product type can be exported as, and the IFC type each type of the document
    /// is exported as: Revit's "Export Type to IFC As" (IFC_EXPORT_ELEMENT_TYPE_AS), empty when
    /// the exporter chooses.
    /// </summary>
    public class CRevIfcTypeValueProvider
    {
        public static CRevIfcTypeValueProvider instance
        {
            get { return sm_instance; }
        }

        public void reset()
        {
            m_values.Clear();
        }

        public void init(Document document)
        {
            foreach (ElementType type in new FilteredElementCollector(document).WhereElementIsElementType().Cast<ElementType>())
            {
                Parameter parameter = type.get_Parameter(BuiltInParameter.IFC_EXPORT_ELEMENT_TYPE_AS);
                if (parameter != null)
                {
                    m_values[type.Id.Value] = parameter.AsString() ?? "";
                }
            }
        }

        /// <summary>
        /// The IFC type the type is exported as; null when the type has no IFC type to set.
        /// </summary>
        public String value(ElementId typeId)
        {
            String value;
            return m_values.TryGetValue(typeId.Value, out value) ? value : null;
        }

        /// <summary>
        /// The IFC4 type entities of building services' products, and the proxy.
        /// </summary>
        public List<CRevIfcType> ifcTypes()
        {
            return sm_names.Select(name => new CRevIfcType(name)).ToList();
        }

        private static readonly CRevIfcTypeValueProvider sm_instance = new CRevIfcTypeValueProvider();

        private static readonly String[] sm_names =
        {
            "IfcAirTerminalType", "IfcAlarmType", "IfcBoilerType", "IfcBuildingElementProxyType", "IfcCableCarrierFittingType",
            "IfcCableCarrierSegmentType", "IfcChillerType", "IfcCommunicationsApplianceType", "IfcDamperType", "IfcDuctFittingType",
            "IfcDuctSegmentType", "IfcDuctSilencerType", "IfcElectricDistributionBoardType", "IfcFanType", "IfcFireSuppressionTerminalType",
            "IfcFlowMeterType", "IfcJunctionBoxType", "IfcLampType", "IfcLightFixtureType", "IfcOutletType", "IfcPipeFittingType",
            "IfcPipeSegmentType", "IfcPumpType", "IfcSanitaryTerminalType", "IfcSensorType", "IfcSpaceHeaterType", "IfcSwitchingDeviceType",
            "IfcTankType", "IfcUnitaryEquipmentType", "IfcValveType"
        };

        private readonly Dictionary<long, String> m_values = new Dictionary<long, String>();
    }
}
