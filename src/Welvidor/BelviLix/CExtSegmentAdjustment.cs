/*
 * Runs interactive segment adjustment. One SegmentAdjustmentData object is shared by a view model,
 * a settings window shown next to Revit, and the SegmentAdjustment worker. The worker's Run
 * receives a delegate that reads vm.WindowClosed. The window is closed once Run returns, and the
 * command reports success.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;
using MCREV_Interop;
using BelviLix.Modify.UI.ViewModels;
using BelviLix.Modify.UI.Views;
using BelviLixModifyUtility;

namespace Welvidor.BelviLix
{
   [ARevValidViewType(ViewType.FloorPlan, ViewType.ThreeD, ViewType.CeilingPlan, ViewType.AreaPlan, ViewType.EngineeringPlan, ViewType.Section, ViewType.Detail)]
   [ARevDatasetDemand(false)]
   [Transaction(TransactionMode.Manual)]
   [CommandId(CommandId.PipeWorkSegmentAdjustment)]
   [Journaling(JournalingMode.NoCommandData)]
   public class CExtSegmentAdjustment : CExtBaseCommand
   {
      /// <summary>
      /// Shows the settings beside Revit and adjusts segments round after round until the user
      /// presses Esc or closes the settings.
      /// </summary>
      private protected override bool performCommandTasks()
      {
         SegmentAdjustmentData data = new SegmentAdjustmentData();
         SegmentAdjustmentVM vm = new SegmentAdjustmentVM(data);
         SegmentAdjustmentView view = new SegmentAdjustmentView { DataContext = vm };
         // Show returns immediately, so Run starts while the window stays open.
         view.Show();
         // Passing a delegate rather than the current value lets Run see WindowClosed change while
         // it is running.
         new SegmentAdjustment(m_uiDocument, data).Run(() => vm.WindowClosed);
         view.Close();
         return true;
      }
   }
}
