// Stand-in for the native pipe balancing (Welvidor.BelviLix.Interop.Calculation): each terminal's valve
// takes up the pressure its path lacks of the index path's, so every path has the same pressure drop.
namespace Welvidor.BelviLix.Interop.Calculation
{
    public class CRevPipeWorkBalancing : CRevCalculation
    {
        public override string name => "Pipe Balancing";
        public override bool ductwork => false;

        public override bool calculate(CRevCalcNetwork network)
        {
            sumFlows(network.source);
            pressureDrops(network);
            balance(network);
            return true;
        }
    }
}
