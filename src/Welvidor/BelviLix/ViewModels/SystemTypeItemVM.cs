/*
 * Backs one editable row in a list of MEP system types. Init captures the type's current settings
 * as baseline fields, read from the Revit type for an existing row or copied from another row for
 * a duplicate. It then builds WPF collection views for calculation mode, fluid, temperature, line
 * weight, pattern and material, and preselects each one to its baseline. Edits to those views and
 * to the editable properties run CheckEdited, which compares current values with the baselines to
 * set IsEdited, and they notify the owning list through the Action and Predicate callbacks. The
 * constructors assign SystemType, the shared lists and, for a copy, oldDuplicateItem before
 * calling Init, because reading the baselines depends on them. GetChange finally packages the
 * row's current values into a SystemTypeChange.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Welvidor.BelviLix.Common.Element;
using Welvidor.BelviLix.ViewModels;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitCommonUtils;
using Welvidor.WPFAPI.Utils;
using Welvidor.WPFAPI.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Welvidor.BelviLix.ViewModels
{
    public class SystemTypeItemVM : SimpleItemVM
    #region Variables & Properties
    {
        /// <summary>
        /// Every fluid with its allowed temperatures; looked up by name when FluidList is built and
        /// again whenever the selected fluid changes.
        /// </summary>
        private List<CRevFluid> fluids;
        /// <summary>
        /// Pattern and material items passed in by the caller; the views built in Init hold these
        /// same instances, not copies, and fall back to the entry with Id -1 when the baseline id
        /// is not found.
        /// </summary>
        private List<SimpleItemVM> linePatterns;
        private List<SimpleItemVM> materialItems;
        private List<SimpleItemVM> temperatureItems;
        /// <summary>
        /// Row this one was duplicated from; set only for new rows, and read during construction to
        /// take its current selections as this row's baselines.
        /// </summary>
        private SystemTypeItemVM oldDuplicateItem;
        /// <summary>
        /// Whether the All calculation mode is offered; derived from the system classification.
        /// </summary>
        private bool isAllAllowed;
        /// <summary>
        /// When true, the Flow calculation mode is left out of CalculationModeList.
        /// </summary>
        private bool isFlowMisssing;

        /// <summary>
        /// Baselines captured at construction; each Has...Changed method compares the current
        /// selection against one of these.
        /// </summary>
        private string originalName;
        private double originalTemperature;
        private int originalCalcMode;
        private string originalFluid;
        private string originalAbbreviation;
        private SolidColorBrush originalColor;
        private bool originalColorOverride;
        private int originalWeight;
        /// <summary>
        /// Element id values, compared with the Id of the selected pattern or material item.
        /// </summary>
        private long originalPatternId;
        private long originalMaterialId;
        /// <summary>
        /// Set only for existing types; for a new row it stays null, so HasClassificationChanged
        /// reports false there.
        /// </summary>
        private SystemClassificationCodeItemVM originalClassification;

        /// <summary>
        /// Callbacks the owning list assigns; each is called with this row after the matching value
        /// changes, and skipped when null.
        /// </summary>
        public Action<SystemTypeItemVM> AbbrevationChanged { get; set; }
        public Action<SystemTypeItemVM> FluidChanged { get; set; }
        public Action<SystemTypeItemVM> TempereatureChanged { get; set; }
        /// <summary>
        /// Returns false when the row's name is already taken; consulted by ValidateName only after
        /// the other name checks pass.
        /// </summary>
        public Predicate<SystemTypeItemVM> NameValidation { get; set; }
        public Action<SystemTypeItemVM> WeightChanged { get; set; }
        public Action<SystemTypeItemVM> PatternChanged { get; set; }
        public Action<SystemTypeItemVM> MaterialChanged { get; set; }
        public Action<SystemTypeItemVM> ColorOverridenChanged { get; set; }
        /// <summary>
        /// Invoked through SelectClassificationCmd so the owner can let the user pick a
        /// classification; its return value is ignored.
        /// </summary>
        public Predicate<SystemTypeItemVM> AskClassification { get; set; }

		/// <summary>
		/// For a duplicated row this is the source row's type, not a new element; GetChange passes
		/// it along with isNew set to true.
		/// </summary>
		public MEPSystemType SystemType { get; private set; }
        /// <summary>
        /// Result of the most recent ValidateName call.
        /// </summary>
        public bool IsValid { get; private set; }
        /// <summary>
        /// Passed in for existing types; always false for new rows.
        /// </summary>
        public bool ContainsSystems { get; private set; }
        public int FilterId { get; set; }

        public InputFieldVM<string> Name
        {
            get { return PropertyValue<InputFieldVM<string>>(() => Name); }
            set { SetPropertyValue(() => Name, value); }
        }

        public string Abbreviation
        {
            get { return this.PropertyValue<string>("Abbreviation"); }
            set
            {
                this.SetPropertyValue<string>("Abbreviation", value);

                // Recomputing IsEdited here lets an abbreviation edit alone mark the row edited.
                // Init also goes through this setter before any view exists, which the
                // null-conditional checks in the Has...Changed methods tolerate.
                CheckEdited();

                if (AbbrevationChanged != null)
                {
                    AbbrevationChanged(this);
                }
            }
        }

        public string SystemClassificationStr
        {
            get { return this.PropertyValue<string>("SystemClassificationStr"); }
            set
            {
                this.SetPropertyValue<string>("SystemClassificationStr", value);
            }
        }

        public SolidColorBrush Color
        {
            get { return this.PropertyValue<SolidColorBrush>("Color"); }
            set
            {
                this.SetPropertyValue<SolidColorBrush>("Color", value);
            }
        }

        public bool IsEdited
        {
            get { return this.PropertyValue<bool>("IsEdited"); }
            set { this.SetPropertyValue<bool>("IsEdited", value); }
        }

        public bool IsDeleted
        {
            get { return this.PropertyValue<bool>("IsDeleted"); }
            set { this.SetPropertyValue<bool>("IsDeleted", value); }
        }

        public bool IsPermissionToEdit
        {
            get { return this.PropertyValue<bool>("IsPermissionToEdit"); }
            set { this.SetPropertyValue<bool>("IsPermissionToEdit", value); }
        }

        public bool IsNew
        {
            get { return this.PropertyValue<bool>("IsNew"); }
            set { this.SetPropertyValue<bool>("IsNew", value); }
        }

        public bool IsFluidAllowed
        {
            get { return this.PropertyValue<bool>("IsFluidAllowed"); }
            set { this.SetPropertyValue<bool>("IsFluidAllowed", value); }
        }

        public bool IsColorOverride
        {
            get { return this.PropertyValue<bool>("IsColorOverride"); }
            set
            {
                this.SetPropertyValue<bool>("IsColorOverride", value);

                // Fires on every assignment, including those made while the baselines are read
                // during construction.
                if(ColorOverridenChanged != null)
                {
                    ColorOverridenChanged(this);
                }
            }
        }

        public SystemClassificationCodeItemVM Classification
        {
            get { return this.PropertyValue<SystemClassificationCodeItemVM>("Classification"); }
            set { this.SetPropertyValue<SystemClassificationCodeItemVM>("Classification", value); }
        }

        /// <summary>
        /// Views over plain lists: the selection lives in CurrentItem, and the CurrentChanged
        /// handlers wired in Init drive CheckEdited and the callbacks.
        /// </summary>
        public ListCollectionView CalculationModeList { get; private set; }
        public ListCollectionView FluidList { get; private set; }
        public ListCollectionView TemperatureList { get; private set; }
        public ListCollectionView WeightList { get; private set; }
        public ListCollectionView PatternList { get; private set; }
        public ListCollectionView MaterialList { get; private set; }

        public RelayCommand SelectClassificationCmd { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Wraps an existing system type, taking its current name as the name baseline.
        /// </summary>
        public SystemTypeItemVM( MEPSystemType sysType, List<CRevFluid> allFluids, List<SimpleItemVM> patterns, List<SimpleItemVM> materials, bool systemTypeIsInUse)
           : base(false)
        {
            IsNew = false;
            ContainsSystems = systemTypeIsInUse;

            linePatterns = patterns;
            materialItems = materials;

            SystemType = sysType;
            fluids = allFluids;
            IsValid = true;

            originalName = SystemType.Name;

            Name = new InputFieldVM<string>(CRevString.localStr(60554, "Invalid format"), ValidateName);
            Name.ValueChanged += Name_ValueChanged;
            Name.Value = originalName;

            Init();
        }

        /// <summary>
        /// Builds the row for a duplicate: IsNew and IsEdited are set first, and oldDuplicateItem
        /// is stored before Init so GetInitalSystemTypeValues can copy the source row's current
        /// selections as this row's baselines.
        /// </summary>
        public SystemTypeItemVM(string newName, SystemTypeItemVM oldSystemItem, List<CRevFluid> allFluids, List<SimpleItemVM> patterns, List<SimpleItemVM> materials)
            : base(false)
        {
            IsNew = true;
            ContainsSystems = false;

            linePatterns = patterns;
            materialItems = materials;

            IsEdited = true;
            oldDuplicateItem = oldSystemItem;
            SystemType = oldSystemItem.SystemType;
            fluids = allFluids;
            IsValid = true;
            SystemClassificationStr = oldSystemItem.SystemClassificationStr;

            Name = new InputFieldVM<string>(CRevString.localStr(60554, "Invalid format"), ValidateName);
            Name.ValueChanged += Name_ValueChanged;
            Name.Value = newName;

            Init();

        }
        #endregion 

        #region Public Methods  
        /// <summary>
        /// True only when the wrapped type is a PipingSystemType; a null SystemType gives false.
        /// </summary>
        public bool IsPipingSystem()
        {
            if ( SystemType != null)
            {
                PipingSystemType pType = SystemType as PipingSystemType;
                if (pType != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Each Has...Changed method returns false when its view or selection is missing, so a list
        /// that is empty or not yet built never counts as a change.
        /// </summary>
        public bool HasCalculationModeChanged()
        {
            if ( CalculationModeList?.CurrentItem != null)
            {
                SimpleItemVM currentItem = (SimpleItemVM)CalculationModeList.CurrentItem;

                if (currentItem.Id != originalCalcMode)
                    return true;
            }
            return false;
        }

        public bool HasFluidChanged()
        {
            if (FluidList?.CurrentItem != null)
            {
                SimpleItemVM currentItem = (SimpleItemVM)FluidList.CurrentItem;

                // Fluids are compared by name, ignoring case.
                if (!currentItem.Text1.Equals(originalFluid, StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        public bool HasTemperatureChanged()
        {
            if (TemperatureList?.CurrentItem != null)
            {
                SimpleItemVM currentDegrees = (SimpleItemVM)TemperatureList.CurrentItem;

                // Temperatures within 0.0001 °C count as equal; e.g. 60.00004 against a baseline
                // of 60 is reported unchanged.
                if (Math.Abs(currentDegrees.ValueDouble - originalTemperature) > 0.0001)
                    return true;
            }

            return false;
        }

        public bool HasAbbreviationChanged()
        {
            // Case-insensitive, so changing "SW" to "sw" is not a change; a null Abbreviation also
            // yields false, because the comparison gives null rather than false.
            if (Abbreviation?.Equals(originalAbbreviation, StringComparison.OrdinalIgnoreCase) == false)
                return true;

            return false;
        }

        public bool HasClassificationChanged()
        {
            // Both sides must be present; the comparison goes through CompareTo, where 0 means
            // equal.
            if ( Classification != null && originalClassification != null
                && Classification.CompareTo(originalClassification) != 0)
                return true;

            return false;
        }

        public bool HasNameChanged()
        {
            // Case-insensitive like the abbreviation, so a rename that only changes letter case
            // leaves the row unedited.
            if (Name?.Value?.Equals(originalName, StringComparison.OrdinalIgnoreCase) == false)
                return true;

            return false;
        }

        public bool HasWeightChanged()
        {
            if (WeightList?.CurrentItem != null)
            {
                SimpleItemVM current = (SimpleItemVM)WeightList.CurrentItem;

                // Both sides are weight numbers, with -1 standing for the <No override> entry
                // built in InitWeightist.
                if (originalWeight != current.Id)
                    return true;
            }
            return false;
        }

        public bool HasPatternChanged()
        {
            if (PatternList?.CurrentItem != null)
            {
                SimpleItemVM current = (SimpleItemVM)PatternList.CurrentItem;

                if (originalPatternId != current.Id)
                    return true;
            }
            return false;
        }

        public bool HasMaterialChanged()
        {
            if (MaterialList?.CurrentItem != null)
            {
                SimpleItemVM current = (SimpleItemVM)MaterialList.CurrentItem;

                if (originalMaterialId != current.Id)
                    return true;
            }
            return false;
        }

        public bool HasColorChanged()
        {
            // Switching the override off counts as a change even when the brush is untouched;
            // switching it on counts only once the colour differs from the baseline.
            if (originalColorOverride && !IsColorOverride)
                return true;
            else
            {
                if ((Color == null && originalColor != null)
                    || (Color != null && originalColor == null))
                    return true;
                else if (Color != null && originalColor != null)
                {
                    // Only red, green and blue are compared and alpha is ignored, matching the
                    // RGB-only Revit colour that GetChange builds.
                    if (Color.Color.R == originalColor.Color.R
                        && Color.Color.G == originalColor.Color.G
                        && Color.Color.B == originalColor.Color.B)
                        return false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets IsEdited from scratch. A new row is always edited; otherwise the flag is reset to
        /// false and set true by the first check that reports a difference, and the remaining
        /// checks are skipped.
        /// </summary>
        public void CheckEdited()
        {
            if (IsNew)
            {
                IsEdited = true;
                return;
            }

            IsEdited = false;

            if (HasCalculationModeChanged())
            {
                IsEdited = true;
                return;
            }

            if (HasTemperatureChanged())
            {
                IsEdited = true;
                return;
            }

            if (HasFluidChanged())
            {
                IsEdited = true;
                return;
            }

            if (HasAbbreviationChanged())
            {
                IsEdited = true;
                return;
            }

            if (HasClassificationChanged())
            {
                IsEdited = true;
                return;
            }

            if (HasNameChanged())
            {
                IsEdited = true;
                return;
            }

            if (HasColorChanged())
            {
                IsEdited = true;
                return;
            }

            if (HasWeightChanged())
            {
                IsEdited = true;
                return;
            }

            if (HasPatternChanged())
            {
                IsEdited = true;
                return;
            }

            if (HasMaterialChanged())
            {
                IsEdited = true;
                return;
            }
        }

        /// <summary>
        /// What applying the row does to the project: its values as they are now, for the type
        /// itself, for the new type copied from it, or the type's deletion.
        /// </summary>
        public Features.Common.SystemTypeChange GetChange()
        {
            // Name and abbreviation always go in. Each optional value below keeps the
            // SystemTypeChange default when its view has no current item, and for fluid,
            // temperature and colour also when the row does not allow or enable them.
            Features.Common.SystemTypeChange change = new Features.Common.SystemTypeChange
            {
                systemType = SystemType, isNew = IsNew, isDeleted = IsDeleted, name = Name.Value, abbreviation = Abbreviation
            };
            // The item Id is cast straight to SystemCalculationLevel, so the ids used in
            // InitCalculationModeList must match that enum, just as originalCalcMode is read from
            // it.
            SimpleItemVM item = CalculationModeList.CurrentItem as SimpleItemVM;
            if (item != null)
                change.calculationLevel = (Autodesk.Revit.DB.Mechanical.SystemCalculationLevel)item.Id;
            // item is reused: each condition reassigns it from the next view before testing it for
            // null.
            if (IsFluidAllowed && (item = FluidList.CurrentItem as SimpleItemVM) != null)
                change.fluidTypeId = new ElementId(item.Id);
            if (IsFluidAllowed && (item = TemperatureList.CurrentItem as SimpleItemVM) != null)
                change.temperature = item.ValueDouble;
            if (IsColorOverride && Color != null)
                change.lineColor = new Autodesk.Revit.DB.Color(Color.Color.R, Color.Color.G, Color.Color.B);
            // The <No override> entry passes -1 through as lineWeight.
            if ((item = WeightList.CurrentItem as SimpleItemVM) != null)
                change.lineWeight = (int)item.Id;
            if ((item = PatternList.CurrentItem as SimpleItemVM) != null)
                change.linePatternId = new ElementId(item.Id);
            if ((item = MaterialList.CurrentItem as SimpleItemVM) != null)
                change.materialId = new ElementId(item.Id);
            // Five strings in a fixed order, taken from the selected classification item.
            if (Classification != null)
                change.classification = new[] { Classification.Classification, Classification.Class, Classification.Code, Classification.Type, Classification.Abbreviation };
            return change;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Order matters here. Baselines must be read before the views are built, because each view
        /// preselects its baseline item. TemperatureList must exist before InitFluidList refills it
        /// for the baseline fluid, and SetDefaultTemperature can only find the baseline temperature
        /// after that refill.
        /// </summary>
        private void Init()
        {
            SelectClassificationCmd = new RelayCommand(new Action<object>((param) => SelectClassification(param)));

            GetInitalSystemTypeValues();

            // Goes through the setter, so CheckEdited and AbbrevationChanged run here before any
            // view is built.
            Abbreviation = originalAbbreviation;

            IsEnabled = true;
            InitCalculationModeList();
            if (IsFluidAllowed)
            {
                temperatureItems = new List<SimpleItemVM>();
                TemperatureList = new ListCollectionView(temperatureItems);
                InitFluidList();
                SetDefaultTemperature();
            }
            else
            {
                // Non-fluid types still get empty views, so bindings have a view and nothing is
                // ever selected in it.
                FluidList = new ListCollectionView(new List<SimpleItemVM>());
                TemperatureList = new ListCollectionView(new List<SimpleItemVM>());
            }
            if (IsNew)
                IsPermissionToEdit = true;
            else
            {
                // An existing type is editable only when PermissionToEditElement allows it;
                // otherwise the row is disabled, though its views are still built below.
                IsPermissionToEdit = ElementBase.PermissionToEditElement(SystemType.Document, SystemType.Id);

                if (IsPermissionToEdit == false)
                    IsEnabled = false;
            }
            InitWeightist();
            InitPatternList();
            InitMaterialList();
        }

        /// <summary>
        /// Reads the baselines, from the Revit type for an existing row or from the source row's
        /// current selections for a duplicate, and derives from the classification which settings
        /// the row offers.
        /// </summary>
        private void GetInitalSystemTypeValues()
        {
            IsFluidAllowed = true;

            MEPSystemClassification classification = SystemType.SystemClassification;
            // Three independent switches over the same classification. For example, SupplyAir
            // hides fluid but keeps All and Flow, DomesticHotWater hides fluid and All but keeps
            // Flow, and FireProtectWet hides all three.
            switch (classification)
            {
                case MEPSystemClassification.FireProtectDry:
                case MEPSystemClassification.FireProtectOther:
                case MEPSystemClassification.FireProtectPreaction:
                case MEPSystemClassification.FireProtectWet:
                case MEPSystemClassification.DomesticHotWater:
                case MEPSystemClassification.DomesticColdWater:
                case MEPSystemClassification.Vent:
                case MEPSystemClassification.ExhaustAir:
                case MEPSystemClassification.ReturnAir:
                case MEPSystemClassification.SupplyAir:
                    // Fluid parameters are not shown for these system type
                    IsFluidAllowed = false;
                    break;
            }

            isAllAllowed = true;
            switch (classification)
            {
                case MEPSystemClassification.FireProtectDry:
                case MEPSystemClassification.FireProtectOther:
                case MEPSystemClassification.FireProtectPreaction:
                case MEPSystemClassification.FireProtectWet:
                case MEPSystemClassification.DomesticHotWater:
                case MEPSystemClassification.DomesticColdWater:
                case MEPSystemClassification.Vent:
                    // The "All" calculation mode is not allowed for these system types
                    isAllAllowed = false;
                    break;
            }

            isFlowMisssing = false;
            switch (classification)
            {
                case MEPSystemClassification.FireProtectDry:
                case MEPSystemClassification.FireProtectOther:
                case MEPSystemClassification.FireProtectPreaction:
                case MEPSystemClassification.FireProtectWet:
                case MEPSystemClassification.DomesticColdWater:
                case MEPSystemClassification.Vent:
                    // Flow calculation is not allowed for these system types
                    isFlowMisssing = true;
                    break;
            }

            // Temperature
            if (IsFluidAllowed)
            {
                if (IsNew)
                {
                    if (oldDuplicateItem.TemperatureList.CurrentItem != null)
                    {
                        SimpleItemVM temperatureItem = (SimpleItemVM)oldDuplicateItem.TemperatureList.CurrentItem;
                        if (temperatureItem != null)
                            originalTemperature = temperatureItem.ValueDouble;
                    }
                }
                else
                {
                    double fluidTemperature = 0;
                    // Revit stores the temperature in internal units; converting it to Celsius
                    // matches the exactTemperatures_C values the temperature items are built from.
                    CElementParameters.tryGetValue(SystemType, BuiltInParameter.RBS_PIPE_FLUID_TEMPERATURE_PARAM, ref fluidTemperature);
                    fluidTemperature = UnitUtils.ConvertFromInternalUnits(fluidTemperature, UnitTypeId.Celsius);
                    originalTemperature = fluidTemperature;
                }

                // Fluid type
                if (IsNew)
                {
                    if (oldDuplicateItem.FluidList.CurrentItem != null)
                    {
                        SimpleItemVM fluidTypeItem = (SimpleItemVM)oldDuplicateItem.FluidList.CurrentItem;
                        if (fluidTypeItem != null)
                            originalFluid = fluidTypeItem.Text1;
                    }
                }
                else
                {
                    ElementId fluidTypeId = null;
                    // The fluid is kept by its element name, which InitFluidList and
                    // HasFluidChanged match against the fluid names.
                    CElementParameters.tryGetValue(SystemType, BuiltInParameter.RBS_PIPE_FLUID_TYPE_PARAM, ref fluidTypeId);
                    Element fluidTypeElem = SystemType.Document.GetElement(fluidTypeId);
                    originalFluid = fluidTypeElem.Name;
                }
            }

            // Calculation Mode
            if (IsNew)
            {
                // For a duplicate, the baselines are the source row's current selections rather
                // than its baselines; IsNew keeps the copy marked edited regardless.
                if (oldDuplicateItem.CalculationModeList.CurrentItem != null)
                {
                    SimpleItemVM calcModeItem = (SimpleItemVM)oldDuplicateItem.CalculationModeList.CurrentItem;
                    if (calcModeItem != null)
                        originalCalcMode = (int)calcModeItem.Id;
                }
            }
            else
            {
                originalCalcMode = (int)SystemType.CalculationLevel;
            }

            // System Abbreviation
            originalAbbreviation = String.Empty;
            if (IsNew)
            {
                originalAbbreviation = oldDuplicateItem.Abbreviation;
                // A new item is built from the source row's classification rather than sharing the
                // same instance.
                Classification = new SystemClassificationCodeItemVM(oldDuplicateItem.Classification);
            }
            else
            {
                CElementParameters.tryGetValue(SystemType, BuiltInParameter.MECHANICAL_SYSTEM_ABBREVIATION_PARAM, ref originalAbbreviation);

                // BelviLix Classification code
                string glob = String.Empty;
                // Five shared parameters are read as strings, each starting out empty.
                CElementParameters.tryGetValue(SystemType, CSharedParamId.maGlobalClassificationCode, ref glob);

                string loc = String.Empty;
                CElementParameters.tryGetValue(SystemType, CSharedParamId.maLocalClassificationCode, ref loc);

                string syscat = String.Empty;
                CElementParameters.tryGetValue(SystemType, CSharedParamId.maSystemCategory, ref syscat);

                string sys = String.Empty;
                CElementParameters.tryGetValue(SystemType, CSharedParamId.maSystemType, ref sys);

                string spec = String.Empty;
                CElementParameters.tryGetValue(SystemType, CSharedParamId.maAdditionToSystemType, ref spec);

                // Set original value
                originalClassification = new SystemClassificationCodeItemVM(glob, loc, sys, syscat, spec);

                Classification = new SystemClassificationCodeItemVM(glob, loc, sys, syscat, spec);
            }

            // Pipe Weight
            if (IsNew)
            {
                if (oldDuplicateItem.WeightList.CurrentItem != null)
                {
                    SimpleItemVM weightItem = (SimpleItemVM)oldDuplicateItem.WeightList.CurrentItem;
                    if (weightItem != null)
                        originalWeight = (int)weightItem.Id;
                }
            }
            else
            {
                originalWeight = SystemType.LineWeight;
            }

            // Line pattern
            if (IsNew)
            {
                if (oldDuplicateItem.PatternList.CurrentItem != null)
                {
                    SimpleItemVM itemVM = (SimpleItemVM)oldDuplicateItem.PatternList.CurrentItem;
                    if (itemVM != null)
                        originalPatternId = itemVM.Id;
                }
            }
            else
            {
                originalPatternId = ElemId.GetValue(SystemType.LinePatternId);
            }

            // Material
            if (IsNew)
            {
                if (oldDuplicateItem.MaterialList.CurrentItem != null)
                {
                    SimpleItemVM itemVM = (SimpleItemVM)oldDuplicateItem.MaterialList.CurrentItem;
                    if (itemVM != null)
                        originalMaterialId = itemVM.Id;
                }
            }
            else
            {
                originalMaterialId = ElemId.GetValue(SystemType.MaterialId);
            }

            // Color
            if (IsNew)
            {
                // Color takes the source row's current brush, while originalColor and
                // originalColorOverride copy the source row's own baselines.
                Color = oldDuplicateItem.Color;
                originalColor = oldDuplicateItem.originalColor;
                IsColorOverride = oldDuplicateItem.IsColorOverride;
                originalColorOverride = oldDuplicateItem.originalColorOverride;
            }
            else
            {
                // A valid LineColor means the type overrides its colour; the brush is built from
                // its RGB and also becomes the baseline.
                if (SystemType.LineColor.IsValid)
                {
                    Color = new SolidColorBrush(System.Windows.Media.Color.FromRgb(SystemType.LineColor.Red, SystemType.LineColor.Green, SystemType.LineColor.Blue));
                    originalColor = Color;
                    IsColorOverride = true;
                    originalColorOverride = true;
                }
                else
                {
                    // Without an override, originalColor is left unset.
                    Color = null;
                    originalColorOverride = false;
                    IsColorOverride = false;
                }
            }
        }

        /// <summary>
        /// Builds FluidList from every known fluid. It preselects the fluid whose name matches
        /// originalFluid exactly (case-sensitive) and fills the temperature list from that fluid's
        /// temperatures.
        /// </summary>
        private void InitFluidList()
        {
            if (fluids == null)
                return;

            SimpleItemVM currentFluidItem = null;
            List<double> currentFluidTemperatures = null;
            List<SimpleItemVM> list = new List<SimpleItemVM>();
            foreach (CRevFluid fluid in fluids)
            {
                // Id holds the fluid type's element id value, which GetChange turns back into
                // fluidTypeId.
                SimpleItemVM systemFluidItem = new SimpleItemVM(fluid.name, ElemId.GetValue(fluid.fluidType.Id));
                if (fluid.name == originalFluid)
                {
                    currentFluidItem = systemFluidItem;
                    currentFluidTemperatures = fluid.exactTemperatures_C;
                }
                list.Add(systemFluidItem);
            }

            FluidList = new ListCollectionView(list);

            // Update temperature list
            if (currentFluidItem != null)
            {
                FluidList.MoveCurrentTo(currentFluidItem);
                if (currentFluidTemperatures != null)
                    UpdateTemperatureList(currentFluidTemperatures);
            }

            FluidList.Refresh();
            // The handler is attached after the initial selection, so building the list does not
            // fire FluidChanged or CheckEdited.
            FluidList.CurrentChanged += FluidList_CurrentChanged;
        }

        private void InitWeightist()
        {
            List<SimpleItemVM> list = new List<SimpleItemVM>();
            // Id -1 marks the no-override entry; GetChange passes it through unchanged.
            SimpleItemVM noOverrideItem = new SimpleItemVM(CRevString.localStr(72630, "<No override>"), -1);
            list.Add(noOverrideItem);

            SimpleItemVM currentWeightItem = null;
            // Weights 1 to 16. For example, originalWeight 5 selects the sixth entry, while any
            // value outside this range falls back to <No override>.
            for (int w = 1; w <= 16; ++w)
            {
                SimpleItemVM weightItem = new SimpleItemVM(w.ToString(), w);
                if (originalWeight == w)
                    currentWeightItem = weightItem;

                list.Add(weightItem);
            }

            if(currentWeightItem == null)
            {
                currentWeightItem = noOverrideItem;
            }

            WeightList = new ListCollectionView(list);
            WeightList.Refresh();
            WeightList.MoveCurrentTo(currentWeightItem);
            // Attached last for the same reason as in InitFluidList.
            WeightList.CurrentChanged += WeightList_CurrentChanged;
        }

        private void InitPatternList()
        {
            List<SimpleItemVM> list = new List<SimpleItemVM>();
            SimpleItemVM current = null;
            SimpleItemVM noOverride = null;
            // Selects the item whose Id equals originalPatternId and falls back to the Id -1
            // entry; if neither exists, no item is current.
            foreach (SimpleItemVM item in linePatterns)
            {
                if (item.Id == originalPatternId)
                    current = item;
                else if (item.Id == -1)
                    noOverride = item;

                list.Add(item);
            }

            if (current == null)
                current = noOverride;

            PatternList = new ListCollectionView(list);
            PatternList.Refresh();
            PatternList.MoveCurrentTo(current);
            PatternList.CurrentChanged += PatternList_CurrentChanged;
        }

        private void InitMaterialList()
        {
            List<SimpleItemVM> list = new List<SimpleItemVM>();
            SimpleItemVM current = null;
            SimpleItemVM noOverride = null;
            // Same selection and fallback as the pattern list, keyed on originalMaterialId.
            foreach (SimpleItemVM material in materialItems)
            {
                if (material.Id == originalMaterialId)
                    current = material;
                else if (material.Id == -1)
                    noOverride = material;

                list.Add(material);
            }

            if (current == null)
                current = noOverride;

            MaterialList = new ListCollectionView(list);
            MaterialList.Refresh();
            MaterialList.MoveCurrentTo(current);
            MaterialList.CurrentChanged += MaterialList_CurrentChanged;
        }

        private void Name_ValueChanged(object sender, EventArgs e)
        {
            CheckEdited();
        }

        private void FluidList_CurrentChanged(object sender, EventArgs e)
        {
            // Returns at once while InUse is false.
            if (!InUse)
                return;

            if (FluidList.CurrentItem == null)
                return;

            SimpleItemVM fluidType = (SimpleItemVM)FluidList.CurrentItem;
            // Refills the temperatures for the newly chosen fluid and selects the first one, so
            // the previous fluid's temperature never stays selected. Moving to it also fires
            // TemperatureList_CurrentChanged.
            foreach (CRevFluid fluid in fluids)
            {
                if (fluidType.Text1 == fluid.name)
                {
                    UpdateTemperatureList(fluid.exactTemperatures_C);
                    TemperatureList.MoveCurrentToFirst();
                    break;
                }
            }

            // FluidChanged runs before CheckEdited, so the owner sees the new fluid while IsEdited
            // still holds its previous value.
            if (FluidChanged != null)
            {
                FluidChanged(this);
            }

            CheckEdited();
        }

        private void WeightList_CurrentChanged(object sender, EventArgs e)
        {
            if (!InUse)
                return;

            if (WeightList.CurrentItem == null)
                return;

            if (WeightChanged != null)
            {
                WeightChanged(this);
            }

            CheckEdited();
        }

        private void PatternList_CurrentChanged(object sender, EventArgs e)
        {
            if (!InUse)
                return;

            if (PatternList.CurrentItem == null)
                return;

            if (PatternChanged != null)
            {
                PatternChanged(this);
            }

            CheckEdited();
        }

        private void MaterialList_CurrentChanged(object sender, EventArgs e)
        {
            if (!InUse)
                return;

            if (MaterialList.CurrentItem == null)
                return;

            if (MaterialChanged != null)
            {
                MaterialChanged(this);
            }

            CheckEdited();
        }

        /// <summary>
        /// Refills the list behind TemperatureList in place; a plain List raises no change events,
        /// so Refresh is what makes the view show the new items. Each value is shown to one
        /// decimal, e.g. 20 becomes "20.0".
        /// </summary>
        private void UpdateTemperatureList(List<double> temperatures)
        {
            temperatureItems.Clear();

            foreach (double temperature in temperatures)
            {
                string display = temperature.ToString("F1");
                SimpleItemVM item = new SimpleItemVM(display, "°C");
                item.ValueDouble = temperature;
                temperatureItems.Add(item);
            }

            TemperatureList.Refresh();
            // Removing before adding keeps exactly one handler attached, however often the list is
            // refilled.
            TemperatureList.CurrentChanged -= TemperatureList_CurrentChanged;
            TemperatureList.CurrentChanged += TemperatureList_CurrentChanged;
        }

        /// <summary>
        /// Unlike the other handlers, it has no InUse guard and runs CheckEdited before its
        /// callback.
        /// </summary>
        private void TemperatureList_CurrentChanged(object sender, EventArgs e)
        {
            CheckEdited();
            if (TempereatureChanged != null)
            {
                TempereatureChanged(this);
            }
        }

        /// <summary>
        /// Selects the first temperature within 0.001 of the baseline; if none matches, the current
        /// item is left as it is.
        /// </summary>
        private void SetDefaultTemperature()
        {
            foreach (SimpleItemVM item in TemperatureList)
            {
                double t = item.ValueDouble;
                if (Math.Abs(t - originalTemperature) < 0.001)
                {
                    TemperatureList.MoveCurrentTo(item);
                    return;
                }
            }
        }

        /// <summary>
        /// Offers All (-1), None (0), Flow (1) and Performance (4), minus All or Flow when the
        /// classification excludes them; e.g. a Vent type gets only None and Performance.
        /// </summary>
        private void InitCalculationModeList()
        {
            List<SimpleItemVM> cm = new List<SimpleItemVM>();
            if (isAllAllowed)
                cm.Add(new SimpleItemVM(CRevString.localStr(72622, "All"), -1));
            cm.Add(new SimpleItemVM(CRevString.localStr(72624, "None"), 0));
            if (!isFlowMisssing)
                cm.Add(new SimpleItemVM(CRevString.localStr(72626, "Flow"), 1));
            cm.Add(new SimpleItemVM(CRevString.localStr(72628, "Performance"), 4));
            cm.Sort();

            // No CurrentChanged handler is attached, so changing the mode does not call
            // CheckEdited from this class.
            CalculationModeList = new ListCollectionView(cm);

            // If the baseline mode is not offered, such as Flow on a Vent type, nothing is
            // selected; HasCalculationModeChanged then stays false and GetChange leaves
            // calculationLevel unset.
            SimpleItemVM calcModeCurrent = cm.Where(item => item.Id == originalCalcMode).FirstOrDefault();
            if( calcModeCurrent != null)
            {
                CalculationModeList.MoveCurrentTo(calcModeCurrent);
            }

            CalculationModeList.Refresh();
        }

        /// <summary>
        /// Runs the character rule first, then the empty-after-trim check, then the duplicate
        /// check. A later failing step replaces the earlier message, and IsValid records the final
        /// result.
        /// </summary>
        private bool ValidateName(string val, out string str)
        {
            str = String.Empty;

            var rule = new CRevRevitAllowedCharactersRule();
            ValidationResult vr = rule.Validate(val, System.Globalization.CultureInfo.CurrentCulture);
            str = (string)vr.ErrorContent;
            bool valid = false;
            valid = vr.IsValid;

            // Only spaces are trimmed, so a name made solely of spaces fails as empty.
            val = val.Trim(' ');
            if ( string.IsNullOrEmpty(val))
            {
                str = CRevString.localStr(72614, "The empty name is not allowed.");
                valid = false;
            }

            // Duplicate checking runs only when the name is otherwise valid, and not before the
            // list has assigned NameValidation (the constructor sets the first name before that).
            if( valid && this != null && NameValidation?.Invoke(this) == false )
            {
                str = CRevString.localStr(72616, "The system type name is already in use.");
                valid = false;
            }

            IsValid = valid;
            return valid;
        }

        private void SelectClassification(object obj)
        {
            // Marks this row selected before asking the owner, so the callback can act on the
            // current row.
            IsSelected = true;

            if(AskClassification != null)
            {
                AskClassification(this);
            }
        }
        #endregion
    }
}
