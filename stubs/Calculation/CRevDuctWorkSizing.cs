// Stand-in for the native duct sizing (Welvidor.BelviLix.Interop.Calculation): each duct takes the smallest
// standard size (round EN 1506 diameters, rectangular widths) in which the air stays under 5 m/s, and the
// pressure drops follow from the new sizes.
namespace Welvidor.BelviLix.Interop.Calculation
{
    public class CRevDuctWorkSizing : CRevCalculation
    {
        private static readonly double[] sm_sizes = { 80, 100, 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600 };

        public override string name => "Duct Sizing";
        public override bool ductwork => true;
        protected override CRevCalcMedium medium(CRevCalcNetwork network) => CRevCalcMedium.Air;

        public override bool calculate(CRevCalcNetwork network)
        {
            sumFlows(network.source);
            size(network, sm_sizes, 5.0);
            pressureDrops(network);
            return true;
        }
    }
}
