/*
 * A dialog view model that sizes and places a generic distribution box and picks its national
 * classification. Three dimension fields, each limited to 1 to 99999, feed an alignment view
 * model. That view model calls back into GetActiveCurveSpace for the half sizes that bound its
 * offsets. Each dimension change stores the value, pushes it into the selected* fields used by
 * that callback, and refreshes the offset fields. Static fields carry sizes, offsets, elevation
 * and the classification GUID from one dialog to the next. OnWindowClosed saves them, the
 * constructor restores elevations and the classification, and OnWindowLoaded restores the sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix;
using Welvidor.BelviLix.GUI.Utility;
using Welvidor.BelviLix.Interop.Utils;
using Welvidor.RevitCommonUtils;
using Welvidor.WPFAPI.Utils;
using Welvidor.WPFAPI.ViewModels;
using Welvidor.WPFAPI.ViewModels.Utils;

namespace Welvidor.BelviLix.ViewModels
{
  public class GenericDistributionBoxVM : WindowVM
  {
    public RelayCommand OkCommand { get; private set; }

    /// <summary>
    /// Each assignment subscribes OnLengthChange on the assigned field, so a field replaced through
    /// this setter still drives UpdateDimensionField.
    /// </summary>
    [RestorableProperty]
    public InputFieldVM<double> Length
    {
      get => PropertyValue(() => Length);
      set
      {
        SetPropertyValue(() => Length, value);
        Length.ValueChanged += OnLengthChange;
      }
    }

    /// <summary>
    /// Width
    /// </summary>
    [RestorableProperty]
    public InputFieldVM<double> Width
    {
      get => PropertyValue(() => Width);
      set
      {
        SetPropertyValue(() => Width, value);
        Width.ValueChanged += OnWidthChange;
      }
    }

    /// <summary>
    /// Height
    /// </summary>
    [RestorableProperty]
    public InputFieldVM<double> Height
    {
      get => PropertyValue(() => Height);
      set
      {
        SetPropertyValue(() => Height, value);
        Height.ValueChanged += OnHeightChange;
      }
    }

    /// <summary>
    /// Taken from the center offset's value relative to its offset base, not from the top or bottom
    /// field.
    /// </summary>
    public double Offset
    {
      get => AlignmentVm.CenterOffset.ValueRelativeToOffset;
    }

    /// <summary>
    /// The backing field is static, so writing through any instance changes the value seen by every
    /// later instance.
    /// </summary>
    public bool HasPreviousSessionDimensions
    {
      get => hasPreviousSessionDimensions;
      set => hasPreviousSessionDimensions = value;
    }

    public bool HasPreviousSessionElevations
    {
      get => hasPreviousSessionElevations;
      set => hasPreviousSessionElevations = value;
    }

    public bool UseAbsoluteHeightLevel
    {
      get => useAbsoluteHeightLevel;
      set => useAbsoluteHeightLevel = value;
    }

    /// <summary>
    /// Backed by the static classificationGuid, which the constructor reads and
    /// SetNationalClassificationText writes.
    /// </summary>
    public string ClassificationGuid
    {
      get => classificationGuid;
      set => classificationGuid = value;
    }

    public CRevAlignmentVM AlignmentVm
    {
      get => PropertyValue(() => AlignmentVm);
      private set => SetPropertyValue(() => AlignmentVm, value);
    }

    public CRevBrowseEditAndButtonVM NationalClassificationBrowser
    {
      get => PropertyValue(() => NationalClassificationBrowser);
      private set => SetPropertyValue(() => NationalClassificationBrowser, value);
    }

    public RelayCommand UpdateToProject { get; private set; }

    public GenericDistributionBoxVM(Document document, UIDocument uiDocument, int partClassId)
    {
      this.document = document;
      this.uiDocument = uiDocument;

      PartClassId = partClassId;

      // AlignmentVm calls this delegate to learn the available half height and half width of the
      // current shape.
      CRevAlignmentVM.AlignmentSpaceDelegate spaceDelegate = GetActiveCurveSpace;

      AlignmentVm = new CRevAlignmentVM(spaceDelegate, CRevString.localStr(49522, "Invalid format"));
      AlignmentVm.MatchJustification = true;
      AlignmentVm.IsAbsoluteHeightLevelsAllowed = true;

      string errStr = CRevString.localStr(60554, "Invalid format");
      // AlignmentVm is created before these fields because their change handlers call
      // AlignmentVm.UpdateOffsetFields.
      Length = new InputFieldVM<double>(errStr, CheckDimension);
      Width = new InputFieldVM<double>(errStr, CheckDimension);
      Height = new InputFieldVM<double>(errStr, CheckDimension);

      // initialize
      UsePreviousSessionElevation();

      // Elevations are restored in the constructor, but dimensions are restored only later, in
      // OnWindowLoaded.
      NationalClassificationBrowser = new CRevBrowseEditAndButtonVM(String.Empty, new RelayCommand(p => NationalClassificationButtonCmd()));
      NationalClassificationBrowser.ButtonText = "...";
      NationalClassificationBrowser.IsTextBoxTransparent = true;
      NationalClassificationBrowser.TextWidth = 260;
      NationalClassificationBrowser.ButtonWidth = 25;

      // A GUID chosen in an earlier dialog refills the text here; passing null lets
      // SetNationalClassificationText fetch the document itself.
      if (!String.IsNullOrEmpty(ClassificationGuid))
      {
        SetNationalClassificationText(null, classificationGuid);
      };

      UpdateToProject = new RelayCommand(UpdateToProjectCmd);


      OkCommand = new RelayCommand(OkCmdExecute, CanOkCmdExecute);
    }

    /// <summary>
    /// Picks sizes in millimetres by case. With no reference, the current values are kept if all
    /// three differ from their defaults, otherwise each becomes 500. A non-curve element of this
    /// part class that is a non-dataset third-party product gives its stored parameters. Any other
    /// non-curve element leaves all three at 0, below CheckDimension's minimum. A curve gives its
    /// cross-section, with 500 along the run.
    /// </summary>
    public void SetReferencedDimensionValues(CRevDetailedElement referenceElem)
    {
      double NewWidth = 0;
      double NewHeight = 0;
      double NewLength = 0;

      // Size for old dataset
      double DefaultSize = 500;

      if (referenceElem == null)
      {
        if (Width.Value != Width.DefaultValue && Height.Value != Height.DefaultValue && Length.Value != Length.DefaultValue)
        {
          NewWidth = Width.Value;
          NewHeight = Height.Value;
          NewLength = Length.Value;
        }
        else
        {
          NewWidth = DefaultSize;
          NewHeight = DefaultSize;
          NewLength = DefaultSize;
        }

        // Clearing isRound makes UpdateDimensionField write selectedWidth rather than
        // selectedDiameter.
        isRound = false;
      }
      else
      {
        if (!referenceElem.isCurve())
        {
          if (referenceElem?.PartTypeQpd == PartClassId)
          {
            if (referenceElem.isNonDataset3rdPartyProduct())
            {
              referenceElem?.Parameters.tryGetValue(CSharedParamId.kGenericDistributionBoxWidthP, ref NewWidth, UnitTypeId.Millimeters);
              referenceElem?.Parameters.tryGetValue(CSharedParamId.kGenericDistributionBoxHeightP, ref NewHeight, UnitTypeId.Millimeters);
              referenceElem?.Parameters.tryGetValue(CSharedParamId.kGenericDistributionBoxLengthP, ref NewLength, UnitTypeId.Millimeters);
              isRound = false;
            }
          }
        }
        else
        {
          CRevCurveElement curve = new CRevCurveElement(referenceElem.element);

          isVertical = curve.isVertical();

          if (curve.isRound())
          {
            double diameter = curve.diameter_mm;

            // Vertical and round, diameter 200: length 200, width 200, height 500. Horizontal:
            // width 200, height 200, length 500.
            if (isVertical)
            {
              NewLength = diameter;
              NewWidth = diameter;
              NewHeight = (int)DefaultSize;
            }
            else
            {
              NewWidth = diameter;
              NewHeight = diameter;
              NewLength = (int)DefaultSize;
            }

            isRound = true;
          }
          else
          {
            // A vertical rectangle maps its width to Length and its height to Width, because the
            // run then goes along Height.
            if (isVertical)
            {
              NewLength = curve.width_mm;
              NewWidth = curve.height_mm;
              NewHeight = (int)DefaultSize;
            }
            else
            {
              NewWidth = curve.width_mm;
              NewHeight = curve.height_mm;
              NewLength = (int)DefaultSize;
            }

            isRound = false;
          }
        }
      }

      // isRound and isVertical are already updated when these values are written.
      Width.Value = NewWidth;
      Height.Value = NewHeight;
      Length.Value = NewLength;
    }

    /// <summary>
    /// Any alignment other than top or center maps to Bottom. Convert.ToInt32 rounds halves to
    /// even, so 12.5 mm becomes 12. The target is stored in the static LockedAlignment for later
    /// dialogs.
    /// </summary>
    public void SetReferencedAlignmentValues(double offset_mm, CRevAlignment alignmentRef)
    {
      AlignmentTarget target = (alignmentRef == CRevAlignment.reTop) ? AlignmentTarget.Top :
                               (alignmentRef == CRevAlignment.reCenter) ? AlignmentTarget.Center :
                               AlignmentTarget.Bottom;

      AlignmentVm.SetEdgeAlignment(Convert.ToInt32(offset_mm), target);

      LockedAlignment = target;
    }

    /// <summary>
    /// Returns half sizes in millimetres. A rectangle of width 400 and height 200 gives hSpace 100
    /// and wSpace 200. A horizontal round shape of diameter 250 gives 125 for both. A round shape
    /// whose diameter is still 0 falls through to the rectangle branch. With no usable size, it
    /// returns false and zeros.
    /// </summary>
    private bool GetActiveCurveSpace(out int hSpace_mm, out int wSpace_mm)
    {
      double availableHeightSpace = -1;
      double availableWidthSpace = -1;

      if (isRound && selectedDiameter != 0)
      {
        if (isVertical)
        {
          // Height is even (half of the height) for round shape
          availableHeightSpace = selectedHeight / 2.0;
          availableWidthSpace = selectedDiameter / 2.0;
        }
        else
        { 
          availableHeightSpace = selectedDiameter / 2.0;
          availableWidthSpace = availableHeightSpace;
        }
      }
      else if (selectedHeight != 0 && selectedWidth != 0)
      {
        availableHeightSpace = selectedHeight / 2.0;
        availableWidthSpace = selectedWidth / 2.0;
      }
      else
      {
        hSpace_mm = 0;
        wSpace_mm = 0;
        return false;
      }

      hSpace_mm = Convert.ToInt32(availableHeightSpace);
      wSpace_mm = Convert.ToInt32(availableWidthSpace);

      return true;
    }

    /// <summary>
    /// Records the value in the static previousWidth before refreshing, so the size survives into
    /// the next dialog.
    /// </summary>
    private void OnWidthChange(object sender, EventArgs e)
    {
      Width.SetValueInternal(Width.Value);
      previousWidth = Width.Value;
      UpdateDimensionField();
    }

    private void OnHeightChange(object sender, EventArgs e)
    {
      Height.SetValueInternal(Height.Value);
      previousHeight = Height.Value;
      UpdateDimensionField();
    }

    private void OnLengthChange(object sender, EventArgs e)
    {
      Length.SetValueInternal(Length.Value);
      previousLength = Length.Value;
      UpdateDimensionField();
    }

    /// <summary>
    /// In round mode the Width field holds the diameter, so it goes to selectedDiameter; then the
    /// offset fields are recomputed through GetActiveCurveSpace.
    /// </summary>
    public void UpdateDimensionField()
    {
      if (isRound)
      {
        selectedDiameter = Width.Value;
        selectedHeight = Height.Value;
      }
      else
      {
        selectedWidth = Width.Value;
        selectedHeight = Height.Value;
      }

      AlignmentVm.UpdateOffsetFields();
    }

    private void NationalClassificationButtonCmd()
    {
      CRevDocument rdoc = CRevDocument.get(document);

      string newEllipticGuid = string.Empty;

      // Seeds the selection with the current GUID; the call replaces it through ref only when the
      // user confirms.
      if (!String.IsNullOrEmpty(classificationGuid)) 
      {
        newEllipticGuid = classificationGuid;
      }

      CRevClassificationHandler.AdditionalErrorCodes additionalErrorCode;
      bool dialogOk = CRevClassificationHandler.selectNationalClassification(rdoc, PartClassId, false, ref newEllipticGuid, false, out additionalErrorCode);

      if (!dialogOk)
      {
        // Only a missing active classification produces a message; any other cancel returns
        // silently.
        if (additionalErrorCode == CRevClassificationHandler.AdditionalErrorCodes.kNoActiveClassification)
        {
          CRevUIUtils.errMsg(71220, "There is no active classification available. Define active classification for the dataset.");
        }
        return;
      }

      SetNationalClassificationText(rdoc, newEllipticGuid);
    }

    private void SetNationalClassificationText(CRevDocument rdoc, string classifGuid)
    {
      if (rdoc == null)
      {
        rdoc = CRevDocument.get(document);
      }

      string Description = string.Empty;
      string Program = string.Empty;
      string ShortName = string.Empty;
      string Unit = string.Empty;
      string Guid = string.Empty;

      CRevClassificationHandler.getClassificationToString(rdoc, PartClassId, classifGuid, ref Description, ref Program, ref ShortName, ref Unit, ref Guid);

      // Joined with single spaces, so empty parts leave extra spaces in the text.
      this.NationalClassificationBrowser.TextField = ShortName + " " + Guid + " " + Unit;
      // Written to the static field so that the next dialog shows the same classification.
      GenericDistributionBoxVM.classificationGuid = classifGuid;
    }

    private void UpdateToProjectCmd(object param)
    {
      CRevDocument rdoc = CRevDocument.get(document);
      // Holds one symbol per duct fitting instance of this part class, so a symbol shared by
      // several instances appears once for each of them.
      List<FamilySymbol> updatedSymbols = CRevElementIter.familyInstances(document, BuiltInCategory.OST_DuctFitting, PartClassId)
                                                          .Select(elem => elem.Symbol)
                                                          .ToList();
      CRevOperationResult opResult = new CRevOperationResult();
      bool dialogOk = CRevClassificationHandler.updateClassificationParameters(rdoc, updatedSymbols, PartClassId, classificationGuid, true, CRevClassificationHandler.AdditionalPropsId.kCustomId3, true, opResult, true);

      // One result type, information or error, applies to every symbol's message.
      CRevResultMessage.ResultType resType = dialogOk ? CRevResultMessage.ResultType.eRTInformation : CRevResultMessage.ResultType.kError;

      foreach (FamilySymbol fs in updatedSymbols)
      {
        opResult.addResultMessage(CRevString.localStr(71242, "National classification shared parameters updated"), 71242, resType, fs);
      }

      CRevResultReportView.show(uiDocument.Application, opResult, true);
    }

    private void OkCmdExecute(object param)
    {
      
    }

    /// <summary>
    /// An inclusive range: 1 and 99999 pass, but 0.5 and 100000 fail with the range text as the
    /// error.
    /// </summary>
    private bool CheckDimension(double val, out string err)
    {
      err = string.Empty;

      if (val < 1 || val > 99999)
      {
        err = "1 ... 99999";
        return false;
      }

      return true;
    }

    private bool CanOkCmdExecute(object param)
    {
      if (!InUse) { return false; }

      if (!Length.IsValueValid || !Width.IsValueValid || !Height.IsValueValid)
      {
        return false;
      }

      return true;
    }

    private static bool hasPreviousSessionDimensions = false;
    private void UsePreviousSessionDimension()
    {
      // The flag and the stored sizes are static and set on every close, so a new instance
      // restores the sizes from the previous dialog.
      if (GenericDistributionBoxVM.hasPreviousSessionDimensions)
      {
        Length.Value = GenericDistributionBoxVM.previousLength;
        Width.Value = GenericDistributionBoxVM.previousWidth;
        Height.Value = GenericDistributionBoxVM.previousHeight;

        // Pushes the restored sizes into the selected* fields so that the alignment offsets use
        // them.
        UpdateDimensionField();

        AlignmentVm.UseAbsoluteHeightLevels = GenericDistributionBoxVM.useAbsoluteHeightLevel;
      }
      else
      {
        // Overall size
        SetReferencedDimensionValues(null);
        UpdateDimensionField();
      }
    }

    private static bool hasPreviousSessionElevations = false;
    /// <summary>
    /// Runs only when the static flag is set. With absolute heights, the stored elevation first
    /// becomes the offset base of all three fields. The three offset values are then written with
    /// the locked alignment's value first and the other two after it.
    /// </summary>
    private void UsePreviousSessionElevation()
    {
      if (GenericDistributionBoxVM.hasPreviousSessionElevations)
      {
        if (GenericDistributionBoxVM.useAbsoluteHeightLevel)
        {
          AlignmentVm.BottomOffset.Offset = GenericDistributionBoxVM.elevation;
          AlignmentVm.TopOffset.Offset = GenericDistributionBoxVM.elevation;
          AlignmentVm.CenterOffset.Offset = GenericDistributionBoxVM.elevation;
        }

        // Session specific values
        if (GenericDistributionBoxVM.LockedAlignment == AlignmentTarget.Bottom)
        {
          AlignmentVm.BottomOffset.Value = GenericDistributionBoxVM.previousBottomOffset;
          AlignmentVm.TopOffset.Value = GenericDistributionBoxVM.previousTopOffset;
          AlignmentVm.CenterOffset.Value = GenericDistributionBoxVM.previousCenterOffset;
        }
        else if (GenericDistributionBoxVM.LockedAlignment == AlignmentTarget.Top)
        {
          AlignmentVm.TopOffset.Value = GenericDistributionBoxVM.previousTopOffset;
          AlignmentVm.CenterOffset.Value = GenericDistributionBoxVM.previousCenterOffset;
          AlignmentVm.BottomOffset.Value = GenericDistributionBoxVM.previousBottomOffset;
        }
        else if (GenericDistributionBoxVM.LockedAlignment == AlignmentTarget.Center)
        {
          AlignmentVm.CenterOffset.Value = GenericDistributionBoxVM.previousCenterOffset;
          AlignmentVm.BottomOffset.Value = GenericDistributionBoxVM.previousBottomOffset;
          AlignmentVm.TopOffset.Value = GenericDistributionBoxVM.previousTopOffset;
        }

        AlignmentVm.Elevation = GenericDistributionBoxVM.elevation;
        AlignmentVm.UseAbsoluteHeightLevels = GenericDistributionBoxVM.useAbsoluteHeightLevel;
      }
    }

    /// <summary>
    /// Dimensions are restored after the window has loaded, by way of UsePreviousSessionDimension.
    /// </summary>
    public override void OnWindowLoaded()
    {
      base.OnWindowLoaded();

      UsePreviousSessionDimension();
    }

    /// <summary>
    /// These statics are shared by all instances: written by OnWindowClosed and the change
    /// handlers, and read when a new dialog restores its state.
    /// </summary>
    private static double previousLength;
    private static double previousWidth;
    private static double previousHeight;

    private static int previousTopOffset;
    private static int previousCenterOffset;
    private static int previousBottomOffset;
    private static int elevation;
    private static bool useAbsoluteHeightLevel;
    private static AlignmentTarget LockedAlignment;

    /// <summary>
    /// Sizes are saved even on cancel, but offsets, locked alignment, elevation and absolute-height
    /// mode are saved only when result is true. The dimension flag is set in both cases.
    /// </summary>
    public override void OnWindowClosed(bool result)
    {
      base.OnWindowClosed(result);

      previousLength = Length.Value;
      previousWidth = Width.Value;
      previousHeight = Height.Value;

      if (result)
      {
        previousTopOffset = AlignmentVm.TopOffset.Value;
        previousCenterOffset = AlignmentVm.CenterOffset.Value;
        previousBottomOffset = AlignmentVm.BottomOffset.Value;

        LockedAlignment = AlignmentVm.LockedAlignment;
        elevation = AlignmentVm.Elevation;
        useAbsoluteHeightLevel = AlignmentVm.UseAbsoluteHeightLevels;
      }

      hasPreviousSessionDimensions = true;
    }

    private Document document;
    private UIDocument uiDocument;
    /// <summary>
    /// The last sizes pushed by UpdateDimensionField, read by GetActiveCurveSpace; selectedDiameter
    /// changes only in round mode.
    /// </summary>
    private double selectedWidth;
    private double selectedHeight;
    private double selectedDiameter;
    /// <summary>
    /// Shape flags set by SetReferencedDimensionValues; they choose which selected* fields are
    /// written and which space formula is used.
    /// </summary>
    private bool isRound;
    private bool isVertical;
    private readonly int PartClassId;

    /// <summary>
    /// Null until a classification has been chosen; because it is static, it persists across dialog
    /// instances.
    /// </summary>
    private static string classificationGuid = null;
  }
}
