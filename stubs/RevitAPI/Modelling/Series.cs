// Revit's stand-in: pipe segments with their sizes, pipe schedule types, materials made by name and the
// routing preferences of a curve type (rules kept per group as part ids, in the type's props "rules.<group>").
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum RoutingPreferenceRuleGroupType { Undefined = -1, Segments, Elbows, Junctions, Crosses, Transitions, Unions, MechanicalJoints, TransitionsRectangularToRound, TransitionsRectangularToOval, TransitionsOvalToRound, Caps }

    public partial class RoutingPreferenceRule
    {
        public RoutingPreferenceRule(ElementId MEPPartId, string description) { this.MEPPartId = MEPPartId; Description = description; }
        public ElementId MEPPartId { get; }
        public string Description { get; }
    }

    public partial class RoutingPreferenceManager
    {
        private readonly MEPCurveType m_type;
        internal RoutingPreferenceManager(MEPCurveType type) { m_type = type; }
        private List<object> rules(RoutingPreferenceRuleGroupType group)
            => m_type.m_props.TryGetValue("rules." + group, out object r) ? (List<object>)r : new List<object>();
        public int GetNumberOfRules(RoutingPreferenceRuleGroupType group) => rules(group).Count;
        /// <summary>
        /// Only the part id is kept for each rule, so every rule read back has an empty description
        /// in this stub, unlike Revit, which returns the description the rule was made with.
        /// </summary>
        public RoutingPreferenceRule GetRule(RoutingPreferenceRuleGroupType group, int index) => new RoutingPreferenceRule(new ElementId(System.Convert.ToInt64(rules(group)[index])), "");
        public void AddRule(RoutingPreferenceRuleGroupType group, RoutingPreferenceRule rule) => AddRule(group, rule, GetNumberOfRules(group));
        public void AddRule(RoutingPreferenceRuleGroupType group, RoutingPreferenceRule rule, int index)
        {
            m_type.Document.checkModifiable();
            List<object> list = new List<object>(rules(group));
            list.Insert(index, (double)rule.MEPPartId.Value);
            m_type.m_props["rules." + group] = list;
            m_type.Document.markModified(m_type);
        }
        public void RemoveRule(RoutingPreferenceRuleGroupType group, int index)
        {
            m_type.Document.checkModifiable();
            List<object> list = new List<object>(rules(group));
            list.RemoveAt(index);
            m_type.m_props["rules." + group] = list;
            m_type.Document.markModified(m_type);
        }
        /// <summary>The part of the group's first rule, the one Revit routes with when no condition picks another.</summary>
        public ElementId GetMEPPartId(RoutingPreferenceRuleGroupType group, RoutingConditions conditions)
            => GetNumberOfRules(group) > 0 ? GetRule(group, 0).MEPPartId : ElementId.InvalidElementId;
        internal ElementId segmentId() => GetNumberOfRules(RoutingPreferenceRuleGroupType.Segments) > 0 ? GetRule(RoutingPreferenceRuleGroupType.Segments, 0).MEPPartId : null;
    }

    public partial class RoutingConditions
    {
        public RoutingConditions(RoutingPreferenceErrorLevel errorLevel) { }
        /// <summary>
        /// This stub keeps no conditions, and its constructors drop their arguments too, unlike
        /// Revit, where the appended conditions let GetMEPPartId pick a rule by size.
        /// </summary>
        public void AppendCondition(RoutingCondition condition) { }
    }
    public partial class RoutingCondition { public RoutingCondition(double size) { } }
    public enum RoutingPreferenceErrorLevel { None, OnlyErrors, ErrorsAndWarnings }

    public partial class MEPCurveType
    {
        public RoutingPreferenceManager RoutingPreferenceManager => new RoutingPreferenceManager(this);
    }

    public partial class Material
    {
        public static ElementId Create(Document document, string name)
        {
            document.checkModifiable();
            Material material = new Material();
            document.addElement(material, name);
            return material.Id;
        }
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public partial class PipeScheduleType : ElementType
    {
        public static PipeScheduleType Create(Document document, string name)
        {
            document.checkModifiable();
            PipeScheduleType type = new PipeScheduleType();
            document.addElement(type, name);
            return type;
        }
    }

    /// <summary>A pipe segment: its sizes are kept in its props "sizes" as nominal, inner and outer diameter triples.</summary>
    public partial class PipeSegment
    {
        private List<object> sizes => m_props.TryGetValue("sizes", out object s) ? (List<object>)s : new List<object>();
        public ElementId MaterialId => new ElementId(m_props.TryGetValue("material", out object m) ? System.Convert.ToInt64(m) : -1);
        public ElementId ScheduleTypeId => new ElementId(m_props.TryGetValue("schedule", out object m) ? System.Convert.ToInt64(m) : -1);
        public ICollection<MEPSize> GetSizes()
            => Enumerable.Range(0, sizes.Count / 3).Select(i => new MEPSize((double)sizes[3 * i], (double)sizes[3 * i + 1], (double)sizes[3 * i + 2], true, true)).ToList();
        public void AddSize(MEPSize size)
        {
            Document.checkModifiable();
            m_props["sizes"] = new List<object>(sizes) { size.NominalDiameter, size.InnerDiameter, size.OuterDiameter };
            Document.markModified(this);
        }
        public static PipeSegment Create(Document document, ElementId materialId, ElementId scheduleId, ICollection<MEPSize> sizeSet)
        {
            document.checkModifiable();
            PipeSegment segment = new PipeSegment();
            segment.m_props["material"] = materialId.Value;
            segment.m_props["schedule"] = scheduleId.Value;
            document.addElement(segment, document.GetElement(materialId)?.Name + " - " + document.GetElement(scheduleId)?.Name);
            foreach (MEPSize size in sizeSet) segment.AddSize(size);
            return segment;
        }
    }
}
