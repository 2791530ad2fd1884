// Stand-in for the native domestic water sizing (Welvidor.BelviLix.Interop.Calculation): each pipe carries
// the simultaneous flow of the draw-off points downstream (0.8/√(n−1) of their sum) and takes the smallest
// nominal size in which the water stays under 2 m/s; the pressure drops follow.
namespace Welvidor.BelviLix.Interop.Calculation
{
    public class CRevPipeWorkWaterSizing : CRevCalculation
    {
        public override string name => "Water Sizing";
        public override bool ductwork => false;
        protected override CRevCalcMedium medium(CRevCalcNetwork network) => CRevCalcMedium.DomesticWater;

        public override bool calculate(CRevCalcNetwork network)
        {
            simultaneousFlows(network.source, CRevCalcMedium.DomesticWater);
            size(network, CRevPipeWorkSizing.sm_sizes, 2.0);
            pressureDrops(network);
            return true;
        }
    }
}
