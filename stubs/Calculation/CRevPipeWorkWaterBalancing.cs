// Stand-in for the native water balancing (Welvidor.BelviLix.Interop.Calculation): pipe balancing, and the
// flow coefficient Kv = q / √Δp (m³/h, bar) at which each terminal's valve takes up its setting; none (0)
// where it takes up none: the index path's valve stays fully open.
using System;

namespace Welvidor.BelviLix.Interop.Calculation
{
    public class CRevPipeWorkWaterBalancing : CRevPipeWorkBalancing
    {
        public override string name => "Water Balancing";

        public override bool calculate(CRevCalcNetwork network)
        {
            base.calculate(network);
            foreach (CRevCalcNode node in network.nodes)
                if (node.setting >= 0)
                    node.kv = node.setting > 0 ? node.flow * 3600 / Math.Sqrt(node.setting / 1e5) : 0.0;
            return true;
        }
    }
}
