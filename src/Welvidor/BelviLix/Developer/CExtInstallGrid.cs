using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix.Developer
{
    /// <summary>
    /// Installs the elbow the user picks at each size of its pipe type and each standard angle, in
    /// a grid from the point the user picks, and tells how many cells failed.
    /// </summary>
    [ARevDatasetDemand(false)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    [ARevIgnoreViewChecking(true)]
    public class CExtInstallGrid : CExtBaseCommand
    {
        private protected override bool performCommandTasks()
        {
            FamilyInstance elbow = (FamilyInstance)m_document.GetElement(m_uiDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element,
                new Features.Common.ElementPredicateFilter(e => CRevModellingUtil.isFitting(e, PartType.Elbow)), CRevString.localStr(74562, "Select the elbow to install in a grid")));
            using (CRevInstanceTool tool = new CRevInstanceTool(m_document, m_uiDocument))
            {
                CRevLevelInstallGrid grid = tool.installGrid(elbow.Symbol, new List<double> { 15, 30, 45, 60, 90 });
                if (grid == null)
                {
                    return false;
                }
                List<CRevLevelInstallGridItem> cells = grid.gridItems.SelectMany(r => r).ToList();
                TaskDialog.Show("BelviLix", string.Format(CRevString.localStr(74563, "{0} of {1} cells installed."), cells.Count(c => c.installResult == InstallResult.Success), cells.Count));
                return true;
            }
        }
    }
}
