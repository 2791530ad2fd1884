// Stand-in for the base of BelviLix's native calculation engines (Welvidor.BelviLix.Interop.Calculation):
// the plain textbook rules the engines are made of. Flows are summed from the terminals (or taken as
// simultaneous flows), pressure drops follow Darcy–Weisbach with the Swamee–Jain friction factor plus the
// loss coefficients, sizes are the smallest standard size under a velocity limit, and balancing brings
// every path to the index path's pressure drop.
using System;
using System.Linq;

namespace Welvidor.BelviLix.Interop.Calculation
{
    public abstract class CRevCalculation
    {
        /// <summary>The calculation's name, as the user reads it.</summary>
        public abstract string name { get; }

        /// <summary>True for a duct network, false for a pipe network.</summary>
        public abstract bool ductwork { get; }

        /// <summary>Why the last network could not be calculated.</summary>
        public string error { get; protected set; }

        /// <summary>Calculates the network in place; false, with an error, when it can't be calculated.</summary>
        public abstract bool calculate(CRevCalcNetwork network);

        /// <summary>The medium the engine calculates with; the network's unless the engine is for one.</summary>
        protected virtual CRevCalcMedium medium(CRevCalcNetwork network) => network.medium;

        /// <summary>Each node's flow: a terminal's design flow, else the sum of the flows downstream.</summary>
        protected static double sumFlows(CRevCalcNode node)
        {
            node.flow = node.kind == CRevCalcNodeKind.Terminal ? node.designFlow : node.children.Sum(sumFlows);
            return node.flow;
        }

        /// <summary>
        /// Each node's simultaneous flow from the number of terminals downstream and their design flows: the
        /// sum times the medium's simultaneity factor, not under the largest single flow or a child's flow; it returns the flow.
        /// </summary>
        protected static double simultaneousFlows(CRevCalcNode node, CRevCalcMedium medium)
        {
            double largest = node.kind == CRevCalcNodeKind.Terminal ? node.designFlow : 0;
            node.nominalFlow = largest;
            node.devices = node.kind == CRevCalcNodeKind.Terminal ? 1 : 0;
            foreach (CRevCalcNode child in node.children)
            {
                largest = Math.Max(largest, simultaneousFlows(child, medium));
                node.devices += child.devices;
                node.nominalFlow += child.nominalFlow;
            }
            node.flow = Math.Min(node.nominalFlow, Math.Max(largest, simultaneity(medium, node.devices) * node.nominalFlow));
            return node.flow;
        }

        /// <summary>
        /// The share of n devices that run at once: domestic water 0.8/√(n−1); gas 1, 0.85, 0.75 and 0.65
        /// for 1, 2–3, 4–6 and more appliances; heating and cooling water Winter's district heating curve.
        /// </summary>
        private static double simultaneity(CRevCalcMedium medium, int n)
        {
            if (n <= 1) return 1.0;
            switch (medium)
            {
                case CRevCalcMedium.DomesticWater: return Math.Min(1.0, 0.8 / Math.Sqrt(n - 1));
                case CRevCalcMedium.Gas: return n <= 3 ? 0.85 : n <= 6 ? 0.75 : 0.65;
                case CRevCalcMedium.Water: return 0.4497 + 0.5503 / (1 + Math.Pow(n / 53.84, 1.7635));
                default: return 1.0;
            }
        }

        /// <summary>Density, kg/m³, and kinematic viscosity, m²/s, of the medium at room temperature.</summary>
        protected static double density(CRevCalcMedium medium)
            => medium == CRevCalcMedium.Air ? 1.2 : medium == CRevCalcMedium.Gas ? 0.8 : 998.0;

        private static double viscosity(CRevCalcMedium medium)
            => medium == CRevCalcMedium.Air ? 1.51e-5 : medium == CRevCalcMedium.Gas ? 1.4e-5 : 1.0e-6;

        /// <summary>The flow section, m², and hydraulic diameter, m, of a node; a node without sizes takes its parent's.</summary>
        protected static (double area, double hydraulic) section(CRevCalcNode node)
        {
            for (CRevCalcNode n = node; n != null; n = n.parent)
            {
                if (n.width > 0 && n.height > 0) return (n.width * n.height, 2 * n.width * n.height / (n.width + n.height));
                if (n.diameter > 0) return (Math.PI * n.diameter * n.diameter / 4, n.diameter);
            }
            return (0, 0);
        }

        /// <summary>
        /// Each node's velocity and pressure drop, the pressure drop of each path from the source, and at the
        /// source the index path's, the largest; the flows must be known.
        /// </summary>
        protected void pressureDrops(CRevCalcNetwork network)
        {
            CRevCalcMedium m = medium(network);
            foreach (CRevCalcNode node in network.nodes)
            {
                if (node.kind == CRevCalcNodeKind.Source)
                {
                    node.pathPressureDrop = 0;
                    continue;
                }
                (double area, double hydraulic) = section(node);
                node.velocity = area > 0 ? node.flow / area : 0;
                double dynamic = density(m) * node.velocity * node.velocity / 2;
                double friction = node.kind == CRevCalcNodeKind.Segment && hydraulic > 0 ? frictionLoss(node, m, hydraulic) : 0;
                node.pressureDrop = friction + node.lossCoefficient * dynamic;
                node.pathPressureDrop = node.parent.pathPressureDrop + node.pressureDrop;
            }
            network.source.pressureDrop = network.nodes.Where(n => n.kind == CRevCalcNodeKind.Terminal).Select(n => n.pathPressureDrop).DefaultIfEmpty(0).Max();
        }

        /// <summary>A segment's friction loss, Pa, by Darcy–Weisbach with the Swamee–Jain friction factor (64/Re when laminar).</summary>
        protected virtual double frictionLoss(CRevCalcNode segment, CRevCalcMedium medium, double hydraulic)
        {
            double re = Math.Abs(segment.velocity) * hydraulic / viscosity(medium);
            if (re <= 0) return 0;
            double f = re < 2300 ? 64 / re : 0.25 / Math.Pow(Math.Log10(segment.roughness / (3.7 * hydraulic) + 5.74 / Math.Pow(re, 0.9)), 2);
            return f * segment.length / hydraulic * density(medium) * segment.velocity * segment.velocity / 2;
        }

        /// <summary>
        /// Gives each segment the smallest standard size, mm, whose velocity stays under the limit, m/s; a
        /// rectangular segment keeps its height and takes a standard width.
        /// </summary>
        protected static void size(CRevCalcNetwork network, double[] sizes, double limit)
        {
            foreach (CRevCalcNode node in network.nodes.Where(n => n.kind == CRevCalcNodeKind.Segment))
            {
                bool rectangular = node.width > 0 && node.height > 0;
                double chosen = sizes.Select(s => s / 1000).FirstOrDefault(s => node.flow / (rectangular ? s * node.height : Math.PI * s * s / 4) <= limit);
                if (chosen == 0) chosen = sizes.Last() / 1000;
                if (rectangular ? Math.Abs(chosen - node.width) > 1e-9 : Math.Abs(chosen - node.diameter) > 1e-9)
                {
                    if (rectangular) node.width = chosen; else node.diameter = chosen;
                    node.resized = true;
                }
            }
        }

        /// <summary>Each terminal's setting: the pressure its path lacks of the index path's.</summary>
        protected static void balance(CRevCalcNetwork network)
        {
            foreach (CRevCalcNode terminal in network.nodes.Where(n => n.kind == CRevCalcNodeKind.Terminal))
                terminal.setting = network.source.pressureDrop - terminal.pathPressureDrop;
        }
    }
}
