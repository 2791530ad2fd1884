// Stand-in for the native diversity calculation (Welvidor.BelviLix.Interop.Calculation): each pipe's number
// of devices downstream, the sum of their design flows and the simultaneous flow of the network's medium.
namespace Welvidor.BelviLix.Interop.Calculation
{
    public class CRevDiversityCalculation : CRevCalculation
    {
        public override string name => "Diversity Factors";
        public override bool ductwork => false;

        public override bool calculate(CRevCalcNetwork network)
        {
            simultaneousFlows(network.source, network.medium);
            return true;
        }
    }
}
