using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Interop.Calculation;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix.Features.Calculation
{
    /// <summary>
    /// Runs a network calculation for a command: finds the duct or pipe network from the selection or
    /// the active view, walks it through its connectors from the source to the terminals, hands it to
    /// the calculation T, writes the results back to the elements in one transaction and reports what
    /// it wrote. A network that can't be calculated is refused with a message, and nothing is written.
    /// </summary>
    public class CalculationsCommon<T> where T : CRevCalculation, new()
    {
        public CalculationsCommon(UIApplication uiApplication)
        {
            m_uiDocument = uiApplication.ActiveUIDocument;
            m_document = m_uiDocument.Document;
            m_calculation = new T();
            m_domain = m_calculation.ductwork ? Domain.DomainHvac : Domain.DomainPiping;
        }

        /// <summary>
        /// Calculates the network; false when it was refused.
        /// </summary>
        public bool Do()
        {
            String refusal = null;
            CRevCalcNetwork network = findNetwork(ref refusal);
            if (network == null || !m_calculation.calculate(network))
            {
                TaskDialog.Show(m_calculation.name, refusal ?? m_calculation.error);
                return false;
            }
            List<String> report = new List<String>();
            using (Transaction transaction = new Transaction(m_document, m_calculation.name))
            {
                transaction.Start();
                foreach (CRevCalcNode node in network.nodes)
                {
                    List<String> written = new List<String>();
                    using (CElementParameters parameters = new CElementParameters(m_elements[node.id]))
                    {
                        writeResults(m_elements[node.id], parameters, node, written);
                    }
                    if (written.Count > 0)
                    {
                        report.Add(label(m_elements[node.id]) + ": " + String.Join(", ", written));
                    }
                }
                transaction.Commit();
            }
            TaskDialog.Show(m_calculation.name, report.Count > 0 ? String.Join("\n", report) : "The network's elements have no calculation parameters to write to.");
            return true;
        }

        /// <summary>
        /// Writes a node's results to its element, each in its parameter, and names each one written.
        /// </summary>
        protected virtual void writeResults(Element element, CElementParameters parameters, CRevCalcNode node, List<String> written)
        {
            if (node.resized)
            {
                bool rectangular = node.width > 0 && node.height > 0;
                BuiltInParameter size = rectangular ? BuiltInParameter.RBS_CURVE_WIDTH_PARAM : element is Autodesk.Revit.DB.Plumbing.Pipe ? BuiltInParameter.RBS_PIPE_DIAMETER_PARAM : BuiltInParameter.RBS_CURVE_DIAMETER_PARAM;
                double value = rectangular ? node.width : node.diameter;
                if (parameters.setValue(size, value, UnitTypeId.Meters))
                {
                    written.Add((rectangular ? "width " : "size ") + format(value * 1000, "mm"));
                }
            }
            write(parameters, CSharedParamId.sharedparam_flow, node.flow, UnitTypeId.LitersPerSecond, "flow", "l/s", written);
            write(parameters, CSharedParamId.sharedparam_velocity, node.velocity, UnitTypeId.MetersPerSecond, "velocity", "m/s", written);
            write(parameters, CSharedParamId.sharedparam_pressure_drop, node.pressureDrop, UnitTypeId.Pascals, "pressure drop", "Pa", written);
            write(parameters, CSharedParamId.sharedparam_setting, node.setting, UnitTypeId.Pascals, "setting", "Pa", written);
            write(parameters, CSharedParamId.sharedparam_kv, node.kv, UnitTypeId.General, "Kv", "", written);
            write(parameters, CSharedParamId.sharedparam_volume, node.volume * 1000, UnitTypeId.Liters, "volume", "l", written);
            if (node.kind != CRevCalcNodeKind.Source)
            {
                write(parameters, CSharedParamId.sharedparam_sound_level, node.soundLevel, UnitTypeId.Decibels, "sound level", "dB", written);
            }
            if (node.devices >= 0 && parameters.setValue<int>(CParamId.paramid_number_of_devices, node.devices))
            {
                written.Add("devices " + node.devices);
            }
        }

        /// <summary>
        /// Writes one value, flows given in m³/s and the rest in the unit it is named with, when it was
        /// calculated and the element has its parameter.
        /// </summary>
        protected static void write(CElementParameters parameters, CSharedParamId id, double value, ForgeTypeId unit, String name, String unitText, List<String> written)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return;
            }
            if (unit == UnitTypeId.LitersPerSecond)
            {
                value *= 1000;
            }
            if (parameters.setValue(id, value, unit))
            {
                written.Add(name + " " + format(value, unitText));
            }
        }

        private static String format(double value, String unit)
        {
            return (value.ToString("0.###", CultureInfo.InvariantCulture) + " " + unit).TrimEnd();
        }

        /// <summary>
        /// The network of the selected element, or of the active view's first duct or pipe when nothing is
        /// selected, as a tree from its source; null, with the reason, when it can't be calculated.
        /// </summary>
        private CRevCalcNetwork findNetwork(ref String refusal)
        {
            String kind = m_calculation.ductwork ? "duct" : "pipe";
            Element start = m_uiDocument.Selection.GetElementIds().Select(id => m_document.GetElement(id)).FirstOrDefault(e => connectors(e).Any());
            if (start == null && m_document.ActiveView != null)
            {
                start = new FilteredElementCollector(m_document, m_document.ActiveView.Id).OfClass(typeof(MEPCurve)).FirstOrDefault(e => connectors(e).Any());
            }
            if (start == null)
            {
                refusal = "Nothing to calculate: select a part of the " + kind + " network.";
                return null;
            }
            // Selected equipment or a terminal: the network is that of the element joined to its outlet, else to its first connector.
            if (isEnd(start))
            {
                start = connectors(start).OrderBy(c => c.Direction != FlowDirectionType.Out).SelectMany(c => c.AllRefs.Cast<Connector>()).Select(c => c.Owner).FirstOrDefault(e => connectors(e).Any()) ?? start;
            }

            // The part of the network between its source and terminals, and the ends met on its border.
            HashSet<long> inner = new HashSet<long>();
            List<Element> ends = new List<Element>();
            Queue<Element> queue = new Queue<Element>();
            queue.Enqueue(start);
            while (queue.Count > 0)
            {
                Element element = queue.Dequeue();
                if (inner.Contains(element.Id.Value) || ends.Contains(element))
                {
                    continue;
                }
                if (isEnd(element) && element != start)
                {
                    ends.Add(element);
                    continue;
                }
                inner.Add(element.Id.Value);
                foreach (Connector connector in connectors(element))
                {
                    if (!connector.IsConnected && !isEnd(element))
                    {
                        refusal = "The network has an open end at " + label(element) + ".";
                        return null;
                    }
                    foreach (Connector other in connector.AllRefs)
                    {
                        queue.Enqueue(other.Owner);
                    }
                }
            }

            Element source = null;
            foreach (long id in inner)
            {
                source = (m_document.GetElement(new ElementId(id)) as MEPCurve)?.MEPSystem?.BaseEquipment ?? source;
            }
            List<Element> equipment = ends.Concat(new[] { start }).Where(e => isEnd(e) && e.Category?.BuiltInCategory == BuiltInCategory.OST_MechanicalEquipment).Distinct().ToList();
            if (source == null && equipment.Count == 1)
            {
                source = equipment[0];
            }
            if (source == null)
            {
                refusal = equipment.Count == 0 ? "The " + kind + " network has no source: connect a fan, an air handling unit, a boiler or a pump to it."
                    : "The " + kind + " network has several sources: set the system's base equipment.";
                return null;
            }

            m_elements.Clear();
            CRevCalcNode root = new CRevCalcNode(source.Id.Value, CRevCalcNodeKind.Source);
            m_elements[root.id] = source;
            double level = 0.0;
            using (CElementParameters parameters = new CElementParameters(source))
            {
                if (parameters.tryGetValue<double>(CSharedParamId.sharedparam_sound_level, ref level))
                {
                    root.soundLevel = level;
                }
            }
            foreach (Connector connector in connectors(source))
            {
                foreach (Connector other in connector.AllRefs)
                {
                    if (inner.Contains(other.Owner.Id.Value) || ends.Contains(other.Owner) && other.Owner != source)
                    {
                        refusal = refusal ?? walk(root, other, 0.0);
                    }
                }
            }
            if (refusal != null)
            {
                return null;
            }
            if (root.children.Count == 0)
            {
                refusal = "The " + kind + " network isn't connected to its source " + label(source) + ".";
                return null;
            }
            return new CRevCalcNetwork(root, medium(m_elements.Values.FirstOrDefault(e => e is MEPCurve) ?? start));
        }

        /// <summary>
        /// Adds the element of the connector entered to the tree under parent, with the loss of the way
        /// it is entered, and walks on through its other connectors: through a tee, the outlet straight
        /// across from the inlet is the run and any other a branch. A terminal ends the walk. Returns
        /// why the network can't be calculated, or null.
        /// </summary>
        private String walk(CRevCalcNode parent, Connector entered, double entryLoss)
        {
            Element element = entered.Owner;
            if (m_elements.ContainsKey(element.Id.Value))
            {
                return "The network has a loop at " + label(element) + ": it can only calculate a tree.";
            }
            CRevCalcNode node = new CRevCalcNode(element.Id.Value, kindOf(element));
            m_elements[node.id] = element;
            parent.add(node);
            node.lossCoefficient = entryLoss + lossCoefficient(element);
            describe(element, entered, node);
            if (node.kind == CRevCalcNodeKind.Terminal)
            {
                if (node.designFlow <= 0)
                {
                    return "The terminal " + label(element) + " has no flow.";
                }
                return null;
            }
            List<Connector> outlets = connectors(element).Where(c => c != entered).ToList();
            foreach (Connector outlet in outlets)
            {
                double loss = 0.0;
                if (outlets.Count > 1)
                {
                    bool run = outlet.CoordinateSystem.BasisZ.DotProduct(entered.CoordinateSystem.BasisZ) < -0.9;
                    loss = run ? sm_runLoss : sm_branchLoss;
                }
                foreach (Connector next in outlet.AllRefs)
                {
                    String refusal = walk(node, next, loss);
                    if (refusal != null)
                    {
                        return refusal;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Puts an element's sizes, length, roughness and design flow, through the connector entered, on its node, in SI units.
        /// </summary>
        private static void describe(Element element, Connector entered, CRevCalcNode node)
        {
            MEPCurve curve = element as MEPCurve;
            if (curve != null)
            {
                node.length = metres((curve.Location as LocationCurve)?.Curve.Length ?? 0.0);
                node.diameter = metres(curve.Diameter);
                node.width = curve.Diameter > 0 ? 0.0 : metres(curve.Width);
                node.height = curve.Diameter > 0 ? 0.0 : metres(curve.Height);
                node.roughness = metres(curve.MEPCurveType?.Roughness ?? 0.0001);
                return;
            }
            if (entered.Shape == ConnectorProfileType.Round)
            {
                node.diameter = metres(2 * entered.Radius);
            }
            else
            {
                node.width = metres(entered.Width);
                node.height = metres(entered.Height);
            }
            node.designFlow = UnitUtils.ConvertFromInternalUnits(entered.Flow, UnitTypeId.CubicMetersPerSecond);
        }

        /// <summary>
        /// An element as the user knows it: its name, else its category's, and its id.
        /// </summary>
        private static String label(Element element)
        {
            return (String.IsNullOrEmpty(element.Name) ? element.Category?.Name : element.Name) + " (" + element.Id + ")";
        }

        private static double metres(double feet)
        {
            return UnitUtils.ConvertFromInternalUnits(feet, UnitTypeId.Meters);
        }

        /// <summary>
        /// A fitting's or accessory's loss coefficient: its own when it has one, else the textbook value
        /// of its part type; a tee's loss lies on its outlets.
        /// </summary>
        private static double lossCoefficient(Element element)
        {
            double coefficient = 0.0;
            if (element is MEPCurve || CElementParameters.tryGetValue<double>(element, BuiltInParameter.RBS_LOSS_COEFFICIENT, ref coefficient))
            {
                return coefficient;
            }
            switch (((element as FamilyInstance)?.MEPModel as MechanicalFitting)?.PartType ?? PartType.Undefined)
            {
                case PartType.Elbow:
                    return 0.3;
                case PartType.Transition:
                    return 0.1;
                default:
                    return 0.0;
            }
        }

        private CRevCalcNodeKind kindOf(Element element)
        {
            if (element is MEPCurve)
            {
                return CRevCalcNodeKind.Segment;
            }
            if (isEnd(element))
            {
                return CRevCalcNodeKind.Terminal;
            }
            BuiltInCategory category = element.Category?.BuiltInCategory ?? BuiltInCategory.INVALID;
            return category == BuiltInCategory.OST_DuctAccessory || category == BuiltInCategory.OST_PipeAccessory ? CRevCalcNodeKind.Accessory : CRevCalcNodeKind.Fitting;
        }

        /// <summary>
        /// Equipment and elements with a single connector end the network: its source or its terminals.
        /// </summary>
        private bool isEnd(Element element)
        {
            return element is FamilyInstance && (connectors(element).Count() == 1 || element.Category?.BuiltInCategory == BuiltInCategory.OST_MechanicalEquipment);
        }

        /// <summary>
        /// The element's connectors of the calculated domain.
        /// </summary>
        private IEnumerable<Connector> connectors(Element element)
        {
            ConnectorManager manager = element is MEPCurve curve ? curve.ConnectorManager : (element as FamilyInstance)?.MEPModel?.ConnectorManager;
            return manager == null ? Enumerable.Empty<Connector>() : manager.Connectors.Cast<Connector>().Where(c => c.Domain == m_domain).ToList();
        }

        /// <summary>
        /// What flows in the network, by its system type's classification: air in ducts; domestic water,
        /// gas in other pipes, and heating and cooling water.
        /// </summary>
        private CRevCalcMedium medium(Element element)
        {
            if (m_calculation.ductwork)
            {
                return CRevCalcMedium.Air;
            }
            ElementId typeId = element.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM)?.AsElementId() ?? element.get_Parameter(BuiltInParameter.RBS_SYSTEM_TYPE_PARAM)?.AsElementId();
            MEPSystemType type = typeId == null ? null : m_document.GetElement(typeId) as MEPSystemType;
            switch (type?.SystemClassification ?? MEPSystemClassification.UndefinedSystemClassification)
            {
                case MEPSystemClassification.DomesticColdWater:
                case MEPSystemClassification.DomesticHotWater:
                    return CRevCalcMedium.DomesticWater;
                case MEPSystemClassification.OtherPipe:
                    return CRevCalcMedium.Gas;
                default:
                    return CRevCalcMedium.Water;
            }
        }

        // Loss coefficients of a tee's outlets, referred to the outlet's velocity.
        private const double sm_runLoss = 0.2;
        private const double sm_branchLoss = 1.0;

        private readonly UIDocument m_uiDocument;
        private readonly Document m_document;
        private readonly T m_calculation;
        private readonly Domain m_domain;
        private readonly Dictionary<long, Element> m_elements = new Dictionary<long, Element>();
    }
}
