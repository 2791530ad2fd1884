// Stand-in for the native pipe sizing (Welvidor.BelviLix.Interop.Calculation): each pipe takes the smallest
// nominal size in which the water stays under 1 m/s, and the pressure drops follow from the new sizes.
namespace Welvidor.BelviLix.Interop.Calculation
{
    public class CRevPipeWorkSizing : CRevCalculation
    {
        internal static readonly double[] sm_sizes = { 10, 15, 20, 25, 32, 40, 50, 65, 80, 100, 125, 150, 200, 250, 300 };

        public override string name => "Pipe Sizing";
        public override bool ductwork => false;

        public override bool calculate(CRevCalcNetwork network)
        {
            sumFlows(network.source);
            size(network, sm_sizes, 1.0);
            pressureDrops(network);
            return true;
        }
    }
}
