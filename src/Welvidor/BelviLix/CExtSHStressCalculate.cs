/*
 * Runs a stress check on supports. The command first makes a new SHInteraction for the active
 * document the manager's shared instance. It then collects support ids through
 * Module1.PickSupportInstances and resolves each id to an SHInstance. checkSupports gives each
 * support a calculation row of its own. One calculable support opens its window and ends the run
 * there; otherwise the calculable rows are computed without a window and every row is listed in
 * one dialog.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using BelviLix.Plugins.SH.UI.ViewModels;
using BelviLix.Plugins.SH.UI.Views;
using BelviLixPluginsSHCommonData;
using BelviLixPluginsSHInteraction;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Checks the stresses of the selected supports, else of those the user picks: one support's
    /// calculation shows in its window; several are calculated and their results listed.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    [ARevDatasetDemand(false)]
    public class CExtSHStressCalculate : CExtBaseCommand
    {
        private protected override bool performCommandTasks()
        {
            SHInteraction interaction = new SHInteraction(m_document);
            // The interaction is set on the singleton before any support is resolved, so whatever
            // reads the manager's SHInteraction during this run sees this document's.
            SHInteractionManager.GetInstance().SHInteraction = interaction;
            List<string> shIds = new List<string>();
            Module1.PickSupportInstances(m_uiDocument.Selection, m_uiDocument, ref shIds, true);
            checkSupports(shIds.Select(interaction.GetSHInstance).ToList());
            return true;
        }

        private static void checkSupports(List<SHInstance> supports)
        {
            List<SHCalculateInfo> rows = supports.ConvertAll(sh => new SHCalculateInfo(new List<SHInstance> { sh }));
            foreach (SHCalculateInfo row in rows)
            {
                row.IsCalSupported = row.GetIfIsCalSuSupported();
                // Only a single row that supports calculation opens the window, and the return
                // skips the summary dialog. A lone row that does not support it falls through to
                // the dialog instead.
                if (row.IsCalSupported && rows.Count == 1)
                {
                    SHStressCalculate window = new SHStressCalculate();
                    row.InitSHCalculateVM(window);
                    window.ShowDialog();
                    return;
                }
                if (row.IsCalSupported)
                {
                    // With two or more rows, each supported row is calculated with no window
                    // (null) and the true flag. Unsupported rows are only listed.
                    row.InitSHCalculateVM(null, true);
                }
            }
            TaskDialog.Show("Support Stress Check", string.Join("\n", rows.Select(r => r.SHStatusText + ";" + r.IsCalSupportedText)));
        }
    }
}
