// Stand-in for the native duct balancing (Welvidor.BelviLix.Interop.Calculation): each terminal's damper
// takes up the pressure its path lacks of the index path's, so every path has the same pressure drop.
namespace Welvidor.BelviLix.Interop.Calculation
{
    public class CRevDuctWorkBalancing : CRevCalculation
    {
        public override string name => "Duct Balancing";
        public override bool ductwork => true;
        protected override CRevCalcMedium medium(CRevCalcNetwork network) => CRevCalcMedium.Air;

        public override bool calculate(CRevCalcNetwork network)
        {
            sumFlows(network.source);
            pressureDrops(network);
            balance(network);
            return true;
        }
    }
}
