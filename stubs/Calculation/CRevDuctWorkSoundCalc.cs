// Stand-in for the native duct sound calculation (Welvidor.BelviLix.Interop.Calculation): the fan's sound
// power level less the attenuation along each path: 0.1 dB/m in round and 0.3 dB/m in rectangular unlined
// duct, 1 dB in a bend, and at a branch the share of the power that the branch's share of the flow carries.
using System;

namespace Welvidor.BelviLix.Interop.Calculation
{
    public class CRevDuctWorkSoundCalc : CRevCalculation
    {
        public override string name => "Duct Sound Calculation";
        public override bool ductwork => true;

        public override bool calculate(CRevCalcNetwork network)
        {
            if (double.IsNaN(network.source.soundLevel))
            {
                error = "The fan has no sound level to start from.";
                return false;
            }
            sumFlows(network.source);
            foreach (CRevCalcNode node in network.nodes)
            {
                if (node.parent == null) continue;
                double level = node.parent.soundLevel;
                if (node.parent.children.Count > 1 && node.flow > 0)
                    level -= 10 * Math.Log10(node.parent.flow / node.flow);
                if (node.kind == CRevCalcNodeKind.Segment)
                    level -= (node.width > 0 ? 0.3 : 0.1) * node.length;
                else if (node.kind == CRevCalcNodeKind.Fitting && node.children.Count == 1)
                    level -= 1.0;
                node.soundLevel = level;
            }
            return true;
        }
    }
}
