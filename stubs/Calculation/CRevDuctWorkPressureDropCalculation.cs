// Stand-in for the native duct pressure drop calculation (Welvidor.BelviLix.Interop.Calculation): summed
// flows, then Darcy–Weisbach friction plus the fittings' loss coefficients, and the index path at the fan.
namespace Welvidor.BelviLix.Interop.Calculation
{
    public class CRevDuctWorkPressureDropCalculation : CRevCalculation
    {
        public override string name => "Duct Pressure Drop";
        public override bool ductwork => true;
        protected override CRevCalcMedium medium(CRevCalcNetwork network) => CRevCalcMedium.Air;

        public override bool calculate(CRevCalcNetwork network)
        {
            sumFlows(network.source);
            pressureDrops(network);
            return true;
        }
    }
}
