// Stand-in for the native calculation engines' network node (Welvidor.BelviLix.Interop.Calculation): one
// element of the network with its sizes and loss data in, and the engine's results out (NaN: not computed).
using System.Collections.Generic;

namespace Welvidor.BelviLix.Interop.Calculation
{
    public class CRevCalcNode
    {
        public CRevCalcNode(long id, CRevCalcNodeKind kind)
        {
            this.id = id;
            this.kind = kind;
        }

        public long id { get; }
        public CRevCalcNodeKind kind { get; }
        public CRevCalcNode parent { get; private set; }
        public List<CRevCalcNode> children { get; } = new List<CRevCalcNode>();

        public void add(CRevCalcNode child)
        {
            child.parent = this;
            children.Add(child);
        }

        // Input: metres, m³/s, dB. A rectangular section has a width; a round one a diameter.
        public double length { get; set; }
        public double diameter { get; set; }
        public double width { get; set; }
        public double height { get; set; }
        public double roughness { get; set; } = 0.00015;
        public double lossCoefficient { get; set; }
        public double designFlow { get; set; }
        /// <summary>The source's sound power level in; the level reaching the element out.</summary>
        public double soundLevel { get; set; } = double.NaN;

        // Results.
        public bool resized { get; set; }
        public double flow { get; set; } = double.NaN;
        public double nominalFlow { get; set; } = double.NaN;
        public int devices { get; set; } = -1;
        public double velocity { get; set; } = double.NaN;
        /// <summary>The element's own pressure drop, Pa; at the source, the index path's.</summary>
        public double pressureDrop { get; set; } = double.NaN;
        /// <summary>The pressure drop from the source through this element, Pa.</summary>
        public double pathPressureDrop { get; set; } = double.NaN;
        /// <summary>The pressure, Pa, a terminal's damper or valve takes up to balance its path.</summary>
        public double setting { get; set; } = double.NaN;
        /// <summary>The valve's flow coefficient, m³/h at 1 bar, that takes up the setting.</summary>
        public double kv { get; set; } = double.NaN;
        /// <summary>The network's volume, m³, at the source.</summary>
        public double volume { get; set; } = double.NaN;
    }
}
