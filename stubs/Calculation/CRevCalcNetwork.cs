// Stand-in for the native calculation engines' network (Welvidor.BelviLix.Interop.Calculation): the tree
// of a duct or pipe network from its source to its terminals, in SI units, that an engine calculates.
using System.Collections.Generic;

namespace Welvidor.BelviLix.Interop.Calculation
{
    /// <summary>What flows in a network; it sets the fluid's properties and the rule of simultaneous flow.</summary>
    public enum CRevCalcMedium { Air, Water, DomesticWater, Gas }

    /// <summary>The part of a network an element plays.</summary>
    public enum CRevCalcNodeKind { Source, Segment, Fitting, Accessory, Terminal }

    /// <summary>A network handed to an engine: its source node and medium.</summary>
    public class CRevCalcNetwork
    {
        public CRevCalcNetwork(CRevCalcNode source, CRevCalcMedium medium)
        {
            this.source = source;
            this.medium = medium;
        }

        public CRevCalcNode source { get; }
        public CRevCalcMedium medium { get; }

        /// <summary>Every node, each before the nodes downstream of it.</summary>
        public IEnumerable<CRevCalcNode> nodes => preorder(source);

        private static IEnumerable<CRevCalcNode> preorder(CRevCalcNode node)
        {
            yield return node;
            foreach (CRevCalcNode child in node.children)
                foreach (CRevCalcNode n in preorder(child))
                    yield return n;
        }
    }
}
