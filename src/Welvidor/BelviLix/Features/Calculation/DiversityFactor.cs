using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Interop.Calculation;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix.Features.Calculation
{
    /// <summary>
    /// Diversity factors of a pipe network: each pipe's number of devices downstream, its simultaneous
    /// flow by the rule of the network's medium (domestic water, gas, heating and cooling water), and
    /// the diversity factor, the simultaneous flow's share of the devices' summed flows.
    /// </summary>
    public class DiversityFactor : CalculationsCommon<CRevDiversityCalculation>
    {
        public DiversityFactor(UIApplication uiApplication) : base(uiApplication)
        {
        }

        protected override void writeResults(Element element, CElementParameters parameters, CRevCalcNode node, List<String> written)
        {
            base.writeResults(element, parameters, node, written);
            if (node.nominalFlow > 0)
            {
                write(parameters, CSharedParamId.sharedparam_diversity_factor, node.flow / node.nominalFlow, UnitTypeId.General, "diversity factor", "", written);
            }
        }
    }
}
