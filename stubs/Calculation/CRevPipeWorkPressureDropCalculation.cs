// Stand-in for the native pipe pressure drop calculation (Welvidor.BelviLix.Interop.Calculation): summed
// flows, then Darcy–Weisbach friction plus the fittings' loss coefficients, and the index path at the source.
namespace Welvidor.BelviLix.Interop.Calculation
{
    public class CRevPipeWorkPressureDropCalculation : CRevCalculation
    {
        public override string name => "Pipe Pressure Drop";
        public override bool ductwork => false;

        public override bool calculate(CRevCalcNetwork network)
        {
            sumFlows(network.source);
            pressureDrops(network);
            return true;
        }
    }
}
