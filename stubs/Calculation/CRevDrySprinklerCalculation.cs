// Stand-in for the native dry sprinkler calculation (Welvidor.BelviLix.Interop.Calculation): summed sprinkler
// flows, Hazen–Williams friction (C = 100, dry pipe) plus the fittings' loss coefficients, the pressure the
// dry pipe valve must deliver, and the volume of water the dry pipes take.
using System;
using System.Linq;

namespace Welvidor.BelviLix.Interop.Calculation
{
    public class CRevDrySprinklerCalculation : CRevCalculation
    {
        public override string name => "Dry Sprinkler Calculation";
        public override bool ductwork => false;
        protected override CRevCalcMedium medium(CRevCalcNetwork network) => CRevCalcMedium.Water;

        public override bool calculate(CRevCalcNetwork network)
        {
            sumFlows(network.source);
            pressureDrops(network);
            network.source.volume = network.nodes.Where(n => n.kind == CRevCalcNodeKind.Segment).Sum(n => section(n).area * n.length);
            return true;
        }

        /// <summary>p = 6.05·10⁵ · Q^1.85 / (C^1.85 · d^4.87) bar per metre, with Q in l/min and d in mm.</summary>
        protected override double frictionLoss(CRevCalcNode segment, CRevCalcMedium medium, double hydraulic)
        {
            double q = segment.flow * 60000, d = hydraulic * 1000;
            return 6.05e5 * Math.Pow(q, 1.85) / (Math.Pow(100, 1.85) * Math.Pow(d, 4.87)) * segment.length * 1e5;
        }
    }
}
