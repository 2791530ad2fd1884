/*
 * Lets the user pick one horizontal duct, pipe, cable tray or conduit and move it and its
 * connected network up or down, with a live preview. Do runs the whole command: SelectCurve picks
 * the element and sets the reference level, a helper collects the affected elements and the
 * allowed offset range, and ShowUI opens a modeless window with a preview. ChangeSegmentOffset
 * then runs a loop driven by the shared commandState field. The window's event handlers set that
 * field and send Esc to Revit, which interrupts the loop's blocking pick so the next state is
 * handled. Each accepted change becomes one undo step, and Do then starts again with a new
 * selection.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.ViewModels;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.Interop.Utils;
using Welvidor.WPFAPI.Views.Utils;
using Autodesk.Revit.Exceptions;
using System.Runtime.InteropServices;
using Welvidor.RevitAPI;
using Welvidor.BelviLix.GUI.Interfaces;
using Welvidor.BelviLix.GUI.Utility;
using Welvidor.BelviLix.Lang;
using Welvidor.BelviLix.Features.Common.Utils;
using Welvidor.BelviLix.GUI.Interop;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix.Features.Common
{
  /// <summary>
  /// Holds per-command state across Do, the UI event handlers and the preview loop, so one instance
  /// serves one running command.
  /// </summary>
  public class ChangeSegmentOffsetManager : GuiFeatureImplementationBase
  {
    /// <summary>
    /// Static, so every instance of this class reports the same identifier for the process
    /// lifetime.
    /// </summary>
    private static string vmId = Guid.NewGuid().ToString();
    private ChangeSegmentOffsetVM offsetVm;
    private ChangeSegmentOffsetWindow offsetWnd;
    private CRevPreviewControl previewController;
    /// <summary>
    /// Written by the UI event handlers and read by the loop in ChangeSegmentOffset; it is the only
    /// channel from the window back to that loop.
    /// </summary>
    private CmdState commandState;
    /// <summary>
    /// Set as a side effect of SelectCurve; every offset shown or applied is measured from this
    /// level's elevation.
    /// </summary>
    private Level referenceLevel;
    /// <summary>
    /// Network built from the picked element in Do and reused by ShowUI for the preview section box
    /// and by ChangeSegmentOffset for the edits.
    /// </summary>
    private ChangeSegmentOffsetElements networkParts;

    public ChangeSegmentOffsetManager(UIApplication uiApp) : base(uiApp)
    {
      UIApp = uiApp;
    }

    public UIApplication UIApp { get; set; }

    public override string MainVMIdentifier => vmId;

    /// <summary>
    /// Returns true when the user cancels the pick, and false when permission or offset checks stop
    /// it or the offset window is cancelled.
    /// </summary>
    public override bool Do()
    {
      using (new MTraceFunc(MethodInfo.GetCurrentMethod()))
      {
        // Repeats for as long as ChangeSegmentOffset reports OK, so the user can edit one segment
        // after another until a pick is cancelled.
        do
        {
          // Must run first: it also sets referenceLevel, which the alignment manager, the offset
          // calculator and the elevation below all read.
          var selectedElement = SelectCurve();

          // Operation canceled
          if (selectedElement == null)
          {
            return true;
          }

          networkParts = new ChangeSegmentOffsetElements(selectedElement);
          if (!CheckPermissionToEditElements(networkParts))
          {
            // Can not continue operation if at least one element in network is protected
            return false;
          }

          // Lets the user pick an alignment reference before the window opens; alignmentTarget is
          // updated through the ref argument.
          AlignmentOffsetManager alignmentManager = new AlignmentOffsetManager(UiDocument, this.referenceLevel);
          AlignmentTarget alignmentTarget = AlignmentTarget.Default;
          double alignmentOffset = alignmentManager.RequestAlignment(ref alignmentTarget);

          // Show offset change UI
          offsetVm = new ChangeSegmentOffsetVM(selectedElement.outerHeightWithInsulation_mm, alignmentManager.MatchJustification);
          offsetVm.AlignmentVm.IsAbsoluteHeightLevelsAllowed = true;
          // The cast truncates the millimetre value, so a level at 3000.7 mm shows 3000.
          offsetVm.AlignmentVm.Elevation = (int)UnitUtils.ConvertFromInternalUnits(referenceLevel.Elevation, UnitTypeId.Millimeters);

          SegmentMinMaxOffsetCalculator segmentCalculator = new SegmentMinMaxOffsetCalculator(networkParts, referenceLevel);
          // Two ranges come back: one measured against the reference level and one ending in
          // FromSnap.
          bool calculatedOffset = segmentCalculator.CalculateMinMaxOffset(out double minOffset, out double maxOffset, out double minOffsetFromSnap, out double maxOffsetFromSnap);

          if (calculatedOffset == false)
          {
            // Segment offset can not be changed, do not allow to show change offset UI
            return false;
          }

          // Segment offset can be changed. However Air terminal collar length can't be changed ->
          // Calculate new min and max offset so that air terminal max collar length doesn't change if install height is adjusted
          double finalMinOffset = minOffset;
          double finalMaxOffset = maxOffset;
          double finalMinOffsetSnap = minOffsetFromSnap;
          double finalMaxOffsetSnap = maxOffsetFromSnap;
          // The ref variables start as copies of the plain range and are only narrowed here, so
          // the plain range stays available for the view model.
          segmentCalculator.CalculateAirTerminalCollarMinAndMaxOffset(ref finalMinOffset, ref finalMaxOffset, ref finalMinOffsetSnap, ref finalMaxOffsetSnap);

          // Check if there are any warning which need to be shown for user
          string infoStr = string.Empty;
          // Is more than one segment changeable
          if (networkParts.MovedElements.Count > 1)
          {
            infoStr += CRevString.localStr(69202, "Segment offset change will affects multiple other elements.");
          }

          // Collar adjustment is offered and switched on only when the network holds terminals
          // whose collar can change; otherwise both flags are cleared.
          if (networkParts.CollarChangeableTerminal.Count > 0)
          {
            infoStr += "\n" + CRevString.localStr(69204, "There are air terminals which collar length can be adjusted to keep diffuser position in same place. If air terminal collar length can be adjusted then min and max offset values is calculated according to air terminal min and max collar length.");

            offsetVm.AllowAdjustTerminalCollar = true;
            offsetVm.AdjustTerminalCollar = true;
          }
          else
          {
            offsetVm.AllowAdjustTerminalCollar = false;
            offsetVm.AdjustTerminalCollar = false;
          }

          if (!string.IsNullOrEmpty(infoStr))
          {
            offsetVm.SetInfoMessage(infoStr);
          }

          // Passes both the plain and the collar-limited ranges, so the view model can choose
          // between them when AdjustTerminalCollar changes.
          offsetVm.SetMinMaxOffset(minOffset, maxOffset, minOffsetFromSnap, maxOffsetFromSnap, finalMinOffset, finalMaxOffset, finalMinOffsetSnap, finalMaxOffsetSnap);
          this.ShowUI();
          // The loop in ChangeSegmentOffset begins in the wait state, so it first blocks on a pick
          // until a UI event arrives.
          commandState = CmdState.wait;

          // Set alignment to be user defined offset
          if (alignmentManager.HasOffsetSelected)
          {
            this.offsetVm.SetOffset(alignmentTarget, alignmentOffset);
          }
          // Otherwise set alignment value to be segment offset
          else
          {
            double height = 0;
            // Converts the segment's own elevation into an offset from the reference level: with a
            // height of 3 ft above its level, that level at 10 ft and the reference level at 9 ft,
            // the result is 3 + 10 - 9 = 4 ft, which is 1219.2 mm.
            if (selectedElement.getElevation(ref height))
            {
              height =  UnitUtils.ConvertFromInternalUnits(height + (selectedElement.level?.Elevation ?? 0.0) - referenceLevel.Elevation, UnitTypeId.Millimeters);
              this.offsetVm.SetOffset(AlignmentTarget.Center, height);
            }
          }

        } while (this.ChangeSegmentOffset());
      }

      // Reached only when ChangeSegmentOffset returns false, that is, when the window ends without
      // OK.
      return false;
    }

    /// <summary>
    /// Adds one error line for each element the user may not edit and returns false if there is any
    /// such element. The report view is called in every case.
    /// </summary>
    private bool CheckPermissionToEditElements(ChangeSegmentOffsetElements parts)
    {
      bool hasPermissionForAllElements = true;
      var shownErrors = new CRevOperationResult();

      foreach (var element in parts.AllDetailedElements)
      {
        if (!element.PermissionToEdit)
        {
          shownErrors.addResultMessage(CRevString.localStr(918, "You don't have permission to edit the element(s)"), 0, CRevResultMessage.ResultType.Error, element.element);
          hasPermissionForAllElements = false;
        }
      }

      CRevResultReportView.show(this.UiApplication, shownErrors);
      return hasPermissionForAllElements;
    }

    /// <summary>
    /// Uses a pre-selection when there is one, and otherwise prompts for a new pick. Returns null
    /// only when that prompt yields nothing.
    /// </summary>
    private CRevCurveElement SelectCurve()
    {
      using (new MTraceFunc(MethodInfo.GetCurrentMethod()))
      {
        CRevSelection selection = new CRevSelection(UIApp.ActiveUIDocument);

        CRevCategoryFilterRule categoryFilterRule = new CRevCategoryFilterRule();
        categoryFilterRule.addCondition(BuiltInCategory.OST_PipeCurves);
        categoryFilterRule.addCondition(BuiltInCategory.OST_DuctCurves);
        categoryFilterRule.addCondition(BuiltInCategory.OST_CableTray);
        categoryFilterRule.addCondition(BuiltInCategory.OST_Conduit);

        selection.filter.addRule(categoryFilterRule);

        // only horizontal connector is allowed
        CRevHorizontalConnectorRule horizontalRule = new CRevHorizontalConnectorRule(0.1);
        selection.filter.addRule(horizontalRule);

        List<Element> elements = new List<Element>();
        // When several valid elements are pre-selected, only the first one is used.
        selection.checkPreSelection(elements);
        Element element = null;

        if (elements.Count == 0)
        {
          XYZ xyz = null;
          Reference reference = null;
          selection.statusBarTip = CRevString.localStr(69214, "Select horizontal duct, pipe, conduit or cable tray.");
          element = selection.selectElementSmart(ref xyz, ref reference);

          if (element == null)
          {
            return null;
          }
        }
        else
        {
          element = elements[0];
        }

        var selectedElement = new CRevCurveElement(element);

        // In 3D, section and elevation views use the level of the selected element, otherwise the level of the view
        if (this.Document.ActiveView.ViewType == ViewType.ThreeD || this.Document.ActiveView.ViewType == ViewType.Section || this.Document.ActiveView.ViewType == ViewType.Elevation)
        {
          referenceLevel = selectedElement.level;
        }
        else
        {
          this.referenceLevel = this.Document.ActiveView.GenLevel;
        }

        return selectedElement;
      }
    }

    /// <summary>
    /// Window events are hooked before the window is shown, but the view model and preview events
    /// only after it, so changes made while it opens are not reported.
    /// </summary>
    private void ShowUI()
    {
      using (new MTraceFunc(MethodInfo.GetCurrentMethod()))
      {
        offsetWnd = new ChangeSegmentOffsetWindow();
        offsetWnd.CancelAction += OnWindowClosed;
        offsetWnd.OkAction += OnOkClicked;

        previewController = new CRevPreviewControl(this.UiDocument.Document, offsetWnd, offsetVm.PreviewVm, true);
        previewController.createTemporary3DView();
        // Offers the document's 3D views as alternatives to the temporary preview view.
        previewController.createViewList(ElementIter.ViewInstances(this.UiDocument.Document, BuiltInCategory.OST_Views, ViewType.ThreeD));

        previewController.sectionBoxElements.Clear();
        previewController.toleranceOffset = 300;
        // The preview section box is fitted around every element in the network, with a tolerance
        // of 300.
        previewController.sectionBoxElements.AddRange(networkParts.AllElements);

        WindowManager.Instance.ShowModelessWindow(offsetWnd, CreateDefaultWindowConfiguration(offsetVm));

        offsetVm.ConfChanged += OnConfChanged;
        offsetVm.AlignmentRequested += OnAlignmentRequested;
        offsetVm.PreviewVm.ViewChanged += OnViewChanged;
        previewController.delayedPreviewLoaded += OnPreviewLoaded;
      }
    }

    /// <summary>
    /// Returns true only on OK. Every preview edit is made in one inner transaction that is rolled
    /// back and started again. On OK the outer group is assimilated into one undo entry; otherwise
    /// the group is rolled back, which also removes the committed inner transaction.
    /// </summary>
    private bool ChangeSegmentOffset()
    {
      using (new MTraceFunc(MethodInfo.GetCurrentMethod()))
      {
        SegmentOffsetChanger offsetChanger = new SegmentOffsetChanger(networkParts);

        TransactionGroup transGrp = new TransactionGroup(this.Document, CRevString.localStr(69206, "Segment offset changed"));
        transGrp.Start();
        previewController.initViewForConnectionTool();

        using (CRevCustomTransaction trans = new CRevCustomTransaction(new CRevDefaultFailureResolution(), this.Document, "Segment offset changed"))
        {
          // silentMode is enabled before Start, so it is in force for the whole preview session.
          trans.silentMode = true;
          trans.Start();
          // Runs until a handler sets ok or cancel; every other state is handled and returned to
          // wait.
          while (commandState != CmdState.cancel && commandState != CmdState.ok)
          {
            if (commandState == CmdState.zoom)
            {
              previewController.ZoomLastSettings();
              commandState = CmdState.wait;
            }
            else if (commandState == CmdState.viewChanged)
            {
              // Saves the camera, rolls back and rebuilds the view, then switches to confChanged,
              // so the next pass applies the offset again.
              previewController.saveViewSettings();
              trans.RollBack();
              previewController.initViewForConnectionTool();
              trans.Start();
              commandState = CmdState.confChanged;
            }
            else if (commandState == CmdState.newAlignment)
            {
              // Both the preview and the transaction are rolled back while the alignment pick
              // runs. RequestAlignment resets the state to wait.
              previewController.rollBackPreview();
              trans.RollBack();

              RequestAlignment();

              previewController.initViewForConnectionTool();
              trans.Start();
            }
            else if (commandState == CmdState.confChanged || commandState == CmdState.viewChanged)
            {
              // Rolls back the previous preview before applying the current offset, so edits never
              // stack; an offset the view model marks as an error leaves the model unchanged.
              previewController.saveViewSettings();
              trans.RollBack();

              trans.Start();

              if (!offsetVm.OffsetError)
              {
                offsetChanger.ChangeSegmentOffset(offsetVm.CenterOffsetRelative, this.referenceLevel, offsetVm.UseFixedSegmentLength, offsetVm.AdjustTerminalCollar);
              }

              previewController.updateSectionBox();

              commandState = CmdState.wait;
            }
            else if (commandState == CmdState.wait)
            {
              try
              {
                // If the user closed the view the command was using, it ends as cancel.
                if (!CRevView.isValidView(this.UiDocument))
                {
                  commandState = CmdState.cancel;
                  offsetWnd.Close();
                  break;
                }

                // Blocks until the user drags a box or a handler's Esc cancels the pick; the two
                // exceptions are caught so the loop just goes on to the new state.
                UiDocument.Selection.PickBox(PickBoxStyle.Directional);
              }
              catch (Autodesk.Revit.Exceptions.OperationCanceledException) { }
              catch (SEHException) { }
            }
          }

          // Applies the final offset once more in a fresh transaction, and only after OK with a
          // changed offset that has no error.
          if (offsetVm.OffsetChanged && !offsetVm.OffsetError && commandState == CmdState.ok)
          {
            previewController.rollBackPreview();
            trans.RollBack();

            trans.Start();
            offsetChanger.ChangeSegmentOffset(offsetVm.CenterOffsetRelative, this.referenceLevel, offsetVm.UseFixedSegmentLength, offsetVm.AdjustTerminalCollar);
          }

          previewController.finishPreview();
          // The commit happens in every case; only the group decides whether the result is kept.
          trans.Commit();
        }

        if (commandState == CmdState.ok)
        {
          transGrp.Assimilate();
          return true;
        }
        else
        {
          transGrp.RollBack();
          return false;
        }
      }
    }

    /// <summary>
    /// Hides the window while the user picks in the model, and shows it again afterwards.
    /// </summary>
    private void RequestAlignment()
    {
      using (new MTraceFunc(MethodInfo.GetCurrentMethod()))
      {
        offsetWnd?.Hide();

        // The third argument differs from the one in Do; the pick starts from the window's current
        // alignment target.
        AlignmentOffsetManager alignmentManager = new AlignmentOffsetManager(UiDocument, this.referenceLevel, false);

        var alignment = offsetVm.AlignmentTarget;
        double offset = alignmentManager.RequestAlignment(ref alignment);

        commandState = CmdState.wait;

        // Set alignment to be user defined offset
        if (alignmentManager.HasOffsetSelected)
        {
          offsetVm.SetOffset(alignment, offset);
        }
        // Otherwise keep the current segment center offset
        else
        {
          // With nothing picked, the offset is set again to the current centre offset, so the
          // target becomes Center and the position stays the same.
          double segmentCenterOffset = offsetVm.CenterOffsetRelative;
          offsetVm.SetOffset(AlignmentTarget.Center, segmentCenterOffset);
        }

        offsetWnd?.Show();
      }
    }

    private void OnConfChanged(object param, EventArgs e)
    {
      // Each handler works the same way: it sets the state, focuses Revit and sends Esc, which
      // cancels the pending PickBox so the loop reads the new state.
      commandState = CmdState.confChanged;
      CRevUtil.setFocusToRevit();
      CRevUtil.sendEscToRevit();
    }

    private void OnAlignmentRequested(object param, EventArgs e)
    {
      commandState = CmdState.newAlignment;
      CRevUtil.setFocusToRevit();
      CRevUtil.sendEscToRevit();
    }

    private void OnWindowClosed(object param)
    {
      commandState = CmdState.cancel;
      CRevUtil.setFocusToRevit();
      CRevUtil.sendEscToRevit();
    }

    private void OnOkClicked(object param)
    {
      commandState = CmdState.ok;
      CRevUtil.setFocusToRevit();
      CRevUtil.sendEscToRevit();
    }

    private void OnViewChanged(object param, EventArgs e)
    {
      commandState = CmdState.viewChanged;
      CRevUtil.setFocusToRevit();
      CRevUtil.sendEscToRevit();
    }

    private void OnPreviewLoaded(object param, EventArgs e)
    {
      commandState = CmdState.zoom;
      CRevUtil.setFocusToRevit();
      CRevUtil.sendEscToRevit();
    }
  }
}
