// Stand-in for the native gas calculation (Welvidor.BelviLix.Interop.Calculation): each pipe carries the
// simultaneous flow of the appliances downstream, takes the smallest nominal size in which the gas stays
// under 6 m/s, and the pressure drops follow for natural gas.
namespace Welvidor.BelviLix.Interop.Calculation
{
    public class CRevGasCalculation : CRevCalculation
    {
        public override string name => "Gas Calculation";
        public override bool ductwork => false;
        protected override CRevCalcMedium medium(CRevCalcNetwork network) => CRevCalcMedium.Gas;

        public override bool calculate(CRevCalcNetwork network)
        {
            simultaneousFlows(network.source, CRevCalcMedium.Gas);
            size(network, CRevPipeWorkSizing.sm_sizes, 6.0);
            pressureDrops(network);
            return true;
        }
    }
}
