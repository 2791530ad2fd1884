// Revit's stand-in: what the system types of piping and ventilation hold beside their parameters (line
// colour, weight and pattern, material, calculation level), fluid types with the temperatures they are
// defined at, line patterns, materials and a view's discipline. Kept in the element's props, so they roll
// back with a transaction and are saved with the model ("lineColor": [r, g, b], "lineWeight", "linePattern",
// "material", "calculationLevel"; a fluid type's "temperatures" in kelvin; a view's "discipline").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.DB
{
    public enum ViewDiscipline { Architectural = 1, Structural = 2, Mechanical = 4, Electrical = 8, Plumbing = 16, Coordination = 4095 }

    public partial class View
    {
        public ViewDiscipline Discipline
            => m_props.TryGetValue("discipline", out object d) ? (ViewDiscipline)Enum.Parse(typeof(ViewDiscipline), d.ToString()) : ViewDiscipline.Coordination;
    }

    public partial class MEPSystemType
    {
        /// <summary>The colour the type's systems are drawn in; not valid when the type does not override it.</summary>
        public Color LineColor
        {
            get => m_props.TryGetValue("lineColor", out object c) && c is List<object> rgb
                ? new Color((byte)(double)rgb[0], (byte)(double)rgb[1], (byte)(double)rgb[2]) : Color.InvalidColorValue;
            set
            {
                Document.checkModifiable();
                if (value.IsValid) m_props["lineColor"] = new List<object> { (double)value.Red, (double)value.Green, (double)value.Blue };
                else m_props.Remove("lineColor");
                Document.markModified(this);
            }
        }
        /// <summary>The pen weight, 1 to 16; -1 when the type does not override it.</summary>
        public int LineWeight { get => (int)prop("lineWeight", -1); set => setProp("lineWeight", (long)value); }
        public ElementId LinePatternId { get => new ElementId(prop("linePattern", -1)); set => setProp("linePattern", value.Value); }
        public ElementId MaterialId { get => new ElementId(prop("material", -1)); set => setProp("material", value.Value); }
        public SystemCalculationLevel CalculationLevel
        {
            get => m_props.TryGetValue("calculationLevel", out object l) ? (SystemCalculationLevel)Enum.Parse(typeof(SystemCalculationLevel), l.ToString()) : SystemCalculationLevel.All;
            set => setProp("calculationLevel", value.ToString());
        }
        private long prop(string name, long unset) => m_props.TryGetValue(name, out object v) ? Convert.ToInt64(v) : unset;
        private void setProp(string name, object value) { Document.checkModifiable(); m_props[name] = value; Document.markModified(this); }
    }

    public partial class Color
    {
        private Color() { m_valid = false; }
        private readonly bool m_valid = true;
        public bool IsValid => m_valid;
        public static Color InvalidColorValue => new Color();
    }

    public partial class LinePatternElement : Element { }

    public partial class Material : Element
    {
        public Material() { m_category = BuiltInCategory.OST_Materials; }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public enum SystemCalculationLevel { All = -1, None = 0, Flow = 1, Volume = 2, Performance = 4 }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public partial class FluidType : ElementType
    {
        /// <summary>The temperatures the fluid is defined at, in kelvin, as the model gives them.</summary>
        public FluidTemperatureSetIterator GetFluidTemperatureSetIterator()
            => new FluidTemperatureSetIterator((m_props.TryGetValue("temperatures", out object t) ? (List<object>)t : new List<object>())
                .Select(k => new FluidTemperature((double)k)).ToList());
    }

    public partial class FluidTemperature
    {
        internal FluidTemperature(double temperature) { Temperature = temperature; }
        public double Temperature { get; }
    }

    public partial class FluidTemperatureSetIterator : IEnumerator
    {
        private readonly List<FluidTemperature> m_items;
        private int m_index = -1;
        internal FluidTemperatureSetIterator(List<FluidTemperature> items) { m_items = items; }
        public object Current => m_items[m_index];
        public bool MoveNext() => ++m_index < m_items.Count;
        public void Reset() => m_index = -1;
    }
}
