using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The common node number command: the networks of the selected elements, or of those the
    /// user picks, lose their node numbers.
    /// </summary>
    public abstract class CExtNodeNumberCommon : CExtBaseCommand
    {
        private protected override bool performCommandTasks()
        {
            List<Autodesk.Revit.DB.Element> picked = CRevModellingUtil.selectedOrPicked(m_uiDocument, e => CRevElement.connectors(e).Count > 0, CRevString.localStr(74450, "Select the networks"));
            string name = CParamDefs.name(CSharedParamId.sharedparam_node_number);
            using (Transaction transaction = new Transaction(m_document, CRevString.localStr(74451, "Reset Node Number")))
            {
                transaction.Start();
                foreach (Autodesk.Revit.DB.Element element in picked.SelectMany(e => CRevBranch.network(e, null)).Distinct())
                {
                    element.LookupParameter(name)?.Set(0);
                }
                transaction.Commit();
            }
            return picked.Count > 0;
        }
    }
}
