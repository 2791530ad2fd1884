// Stand-in for the native duct flow analysis (Welvidor.BelviLix.Interop.Calculation): every duct and
// fitting carries the sum of the terminal flows downstream of it.
namespace Welvidor.BelviLix.Interop.Calculation
{
    public class CRevDuctWorkFlowAnalysis : CRevCalculation
    {
        public override string name => "Duct Flow Analysis";
        public override bool ductwork => true;

        public override bool calculate(CRevCalcNetwork network)
        {
            sumFlows(network.source);
            return true;
        }
    }
}
