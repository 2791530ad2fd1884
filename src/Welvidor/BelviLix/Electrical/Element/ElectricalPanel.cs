using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix.Electrical.Element
{
    /// <summary>
    /// A panel of the model: a piece of electrical equipment whose family's part type is a panel
    /// type. Its circuits feed devices and further panels, its sub panels.
    /// </summary>
    public class ElectricalPanel
    {
        /// <summary>
        /// The panel of the family instance; IsPanel tells whether the instance is one.
        /// </summary>
        public ElectricalPanel(FamilyInstance instance)
        {
            m_instance = instance;
        }

        /// <summary>
        /// Gets the panel's family instance
        /// </summary>
        public FamilyInstance Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// Gets the element id value of the panel
        /// </summary>
        public long Id64
        {
            get { return ElemId.GetValue(m_instance.Id); }
        }

        /// <summary>
        /// Gets the panel name, or the instance name when the panel has none
        /// </summary>
        public string Name
        {
            get
            {
                string name = m_instance.get_Parameter(BuiltInParameter.RBS_ELEC_PANEL_NAME)?.AsString();
                return String.IsNullOrEmpty(name) ? m_instance.Name : name;
            }
        }

        /// <summary>
        /// Gets the part type of the panel's family
        /// </summary>
        public PartType PanelType
        {
            get { return partTypeOf(m_instance); }
        }

        /// <summary>
        /// Gets a value indicating whether the calculations handle this panel type: panel boards,
        /// switch boards and transformers.
        /// </summary>
        public bool IsSupportedPanelTypeForCalculation
        {
            get { return PanelType == PartType.PanelBoard || PanelType == PartType.SwitchBoard || PanelType == PartType.Transformer; }
        }

        /// <summary>
        /// Gets the circuit that feeds the panel, or null
        /// </summary>
        public ElectricalSystem FeederCircuit
        {
            get
            {
                return circuits(m_instance.Document).FirstOrDefault(c => c.BaseEquipment?.Id != m_instance.Id && c.Elements.Contains(m_instance));
            }
        }

        /// <summary>
        /// Gets the circuits of the panel that feed devices only, no panel, in circuit order
        /// </summary>
        public List<ElectricalSystem> DeviceCircuits
        {
            get
            {
                return ownCircuits().Where(c => !c.Elements.Cast<Autodesk.Revit.DB.Element>().Any(IsPanel)).ToList();
            }
        }

        /// <summary>
        /// Gets the panels fed by the panel's circuits, or null when it feeds none
        /// </summary>
        public List<ElectricalPanel> SubPanels
        {
            get
            {
                if (m_subPanels == null)
                {
                    List<ElectricalPanel> panels = ownCircuits().SelectMany(c => c.Elements.Cast<Autodesk.Revit.DB.Element>())
                        .Where(IsPanel).Select(e => new ElectricalPanel((FamilyInstance)e)).ToList();
                    m_subPanels = panels.Count > 0 ? panels : null;
                }
                return m_subPanels;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the panel feeds other panels
        /// </summary>
        public bool HasSubPanels
        {
            get { return SubPanels != null; }
        }

        /// <summary>
        /// Whether the calculations can take the panel: its type is one they handle.
        /// </summary>
        public bool IsValidForCalculation()
        {
            return IsSupportedPanelTypeForCalculation;
        }

        /// <summary>
        /// Whether the element is a panel: electrical equipment of a panel board, transformer,
        /// switch board or other panel family.
        /// </summary>
        public static bool IsPanel(Autodesk.Revit.DB.Element element)
        {
            FamilyInstance instance = element as FamilyInstance;
            if (instance == null || instance.Category == null || ElemId.GetCategoryValue(instance.Category.Id) != (long)BuiltInCategory.OST_ElectricalEquipment)
            {
                return false;
            }
            PartType type = partTypeOf(instance);
            return type == PartType.PanelBoard || type == PartType.Transformer || type == PartType.SwitchBoard || type == PartType.OtherPanel;
        }

        /// <summary>
        /// The panels of the document that no other panel feeds, by name.
        /// </summary>
        public static List<ElectricalPanel> MainPanels(Document document)
        {
            return new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_ElectricalEquipment).WhereElementIsNotElementType()
                .Where(IsPanel).Select(e => new ElectricalPanel((FamilyInstance)e))
                .Where(p => p.FeederCircuit?.BaseEquipment == null).OrderBy(p => p.Name).ToList();
        }

        private IEnumerable<ElectricalSystem> ownCircuits()
        {
            return circuits(m_instance.Document).Where(c => c.BaseEquipment?.Id == m_instance.Id)
                .OrderBy(c => c.get_Parameter(BuiltInParameter.RBS_ELEC_CIRCUIT_NUMBER)?.AsString() ?? c.Name);
        }

        private static IEnumerable<ElectricalSystem> circuits(Document document)
        {
            return new FilteredElementCollector(document).OfClass(typeof(ElectricalSystem)).Cast<ElectricalSystem>();
        }

        private static PartType partTypeOf(FamilyInstance instance)
        {
            Parameter partType = instance.Symbol?.Family?.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
            return partType == null ? PartType.Undefined : (PartType)partType.AsInteger();
        }

        private readonly FamilyInstance m_instance;

        private List<ElectricalPanel> m_subPanels;
    }
}
