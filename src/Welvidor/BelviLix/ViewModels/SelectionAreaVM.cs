/*
 * Drives the dialog for creating or editing a selection area in a Revit document: a code and
 * description, top and bottom levels with millimetre offsets, and the coverage and pick type.
 * Three commands record an OperationId and close the window so the interactive step can run
 * outside the dialog; Save only records it. On OK, ValidateDialogValues cleans the code and
 * description and checks them, the area definition, the level limits and the height. Any failure
 * is posted as a question through ThrowQuestion and blocks the close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

using Welvidor.WPFAPI.ViewModels;
using Welvidor.WPFAPI.ViewModels.Interfaces;
using Welvidor.WPFAPI.Utils;
using Welvidor.WPFAPI.ViewModels.Utils;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

using Welvidor.RevitAPI.Element;
using Welvidor.RevitAPI.Common;

using Welvidor.BelviLix;
using Welvidor.BelviLix.Common;
using Welvidor.BelviLix.Interop.Utils;
using Welvidor.BelviLix.Electrical.Element;
using static Welvidor.BelviLix.Features.Common.SelectionArea;

namespace Welvidor.BelviLix.ViewModels
{
    internal class SelectionAreaVM : WindowVM, IConfirmOnExitVM
    {
        /// <summary>
        /// Tells the code that shows the dialog which action was requested. The value is set by the
        /// matching command just before the window closes.
        /// </summary>
        public enum SelectionAreaOperationId
        {
            SaveChanges,
            DefineSelectionArea,
            SelectSectionBox,
            SelectSelectionArea
        };

        public SelectionAreaVM(Document doc)
        {
            this.document = doc;

            // Levels are sorted with ElevationComparer. The last one becomes the default top limit
            // and the first the default bottom limit. A document with no levels makes Last()
            // throw.
            List<Level> levels = ElementIterGeneric.Elements<Level>(document);
            levels.Sort(new ElevationComparer());
            this.AllLevels = new ObservableCollection<Level>(levels);
            this.TopLevel = AllLevels.Last();
            this.BottomLevel = AllLevels.First();
            this.TopOffset = "0";
            this.BottomOffset = "0";
            this.Coverage = CoverageId.Fully;
            this.PickType = PickTypeId.InstallationPoint;

            DefineCommand = new RelayCommand(ExecuteDefineSelectionAreaCommand, CanExecuteDefineSelectionAreaCommand);
            SectionBoxesCommand = new RelayCommand(ExecuteSectionBoxesCommand, CanExecuteSectionBoxesCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand, CanExecuteEditCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand, CanExecuteSaveCommand);
        }

        public RelayCommand DefineCommand { get; private set; }

        public RelayCommand EditCommand { get; private set; }
        public RelayCommand SaveCommand { get; private set; }

        public RelayCommand SectionBoxesCommand { get; private set; }

        public SelectionAreaOperationId OperationId { get; set; }


        public string Code { get => PropertyValue(() => Code); set => SetPropertyValue(() => Code, value); }

        public string Description { get => PropertyValue(() => Description); set => SetPropertyValue(() => Description, value); }

        /// <summary>
        /// Joins code and description with " - " only when the description is not empty. Example:
        /// Code "A1" and Description "Lobby" give "A1 - Lobby", while an empty description gives
        /// just "A1".
        /// </summary>
        public string FamilyName
        {
            get
            {
                if (Description.Length > 0)
                    return Code + " - " + Description;
                else
                    return Code;
            }
        }

        public ObservableCollection<Level> AllLevels { get; private set; }
        public string TopOffset { get => PropertyValue(() => TopOffset); set => SetPropertyValue(() => TopOffset, value); }
        public Level TopLevel { get; set; }

        public string BottomOffset { get => PropertyValue(() => BottomOffset); set => SetPropertyValue(() => BottomOffset, value); }
        public Level BottomLevel { get; set; }

        public CoverageId Coverage
        {
            get => PropertyValue(() => Coverage);
            // The old value is read before SetPropertyValue stores the new one. Only a change from
            // Fully to Partly resets PickType to InstallationPoint. ShowPickType is then derived
            // from the stored value, so the pick type is shown only for partial coverage.
            set
            {
                if (this.Coverage == CoverageId.Fully && value == CoverageId.Partly)
                {
                    this.PickType = PickTypeId.InstallationPoint;
                }
                SetPropertyValue(() => Coverage, value);
                ShowPickType = this.Coverage == CoverageId.Partly;
            }
        }

        public PickTypeId PickType { get => PropertyValue(() => PickType); set => SetPropertyValue(() => PickType, value); }

        public bool ShowPickType
        {
            get => PropertyValue(() => ShowPickType);
            private set => SetPropertyValue(() => ShowPickType, value);
        }

        public bool ValidArea { get; set; }
        public FamilyInstance EditableArea { get; set; }

        public bool AskQuestion { get => PropertyValue<bool>("AskQuestion"); set => SetPropertyValue("AskQuestion", value); }

        public MessageBoxResult WarningResult { get => PropertyValue<MessageBoxResult>("WarningResult"); set => SetPropertyValue("WarningResult", value); }

        public string Question { get => PropertyValue<string>("Question"); set => SetPropertyValue("Question", value); }

        /// <summary>
        /// IConfirmOnExitVM hook: OK can close the dialog only when every validation passes, while
        /// cancel is always allowed.
        /// </summary>
        public bool ConfirmOnOK()
        {
            return ValidateDialogValues();
        }

        public bool ConfirmOnCancel()
        {
            return true;
        }

        private readonly Document document;

        /// <summary>
        /// Offsets that fail to parse, including empty ones, count as 0. They are converted from
        /// millimetres to Revit internal units (feet) and added to each level's elevation. Example:
        /// top elevation 10, bottom 0, top offset "0" and bottom offset "304.8" give 10 - (0 + 1) =
        /// 9 feet.
        /// </summary>
        public double CalculateHeight()
        {
            if (TopLevel == null || BottomLevel == null)
            {
                MTrace.WriteLine(MTrace.Note, "Elevation(s) is/are null");
                return 0.0;
            }

            double topOffset;
            double.TryParse(TopOffset, out topOffset);
            double bottomOffset;
            double.TryParse(BottomOffset, out bottomOffset);

            topOffset = UnitUtils.ConvertToInternalUnits(topOffset, UnitTypeId.Millimeters);
            bottomOffset = UnitUtils.ConvertToInternalUnits(bottomOffset, UnitTypeId.Millimeters);

            double height = (TopLevel.Elevation + topOffset) - (BottomLevel.Elevation + bottomOffset);
            return height;
        }

        /// <summary>
        /// Checks run in order, and the first failure returns false after posting its message. Code
        /// and Description are written back with illegal family-name characters replaced, so the
        /// user sees the cleaned text. Empty or whitespace offsets pass the parse checks and count
        /// as 0 in the height check, which needs more than 0.001 internal units.
        /// </summary>
        private bool ValidateDialogValues()
        {
            Code = CRevString.replaceIllegalRfaCharacters(Code);
            if (Code.Length == 0)
            {
                return ThrowQuestion(CRevString.localStr(73026, "The code can not be empty."));
            }

            if (!ValidateCode())
            {
                return ThrowQuestion(CRevString.localStr(73015, "Selection area already exists. Please give unique selection area code."));
            }

            Description = CRevString.replaceIllegalRfaCharacters(Description);

            // An area counts as defined either when a new boundary has been drawn (ValidArea) or
            // when an existing instance is being edited.
            if (!ValidArea && EditableArea == null)
            {
                return ThrowQuestion(CRevString.localStr(73016, "Selection area is not defined. Press 'Define Selection Area' button and draw closed area."));
            }

            if (TopLevel == null || BottomLevel == null || TopLevel.Elevation < BottomLevel.Elevation)
            {
                return ThrowQuestion(CRevString.localStr(73017, "Top limit and Bottom limit are not valid. Check the values."));
            }

            if (!string.IsNullOrWhiteSpace(TopOffset))
            {
                double value;
                if (!double.TryParse(TopOffset, out value))
                {
                    return ThrowQuestion(CRevString.localStr(73018, "Offset for top limit is not valid. Please check the value."));
                }
            }
            if (!string.IsNullOrWhiteSpace(BottomOffset))
            {
                double value;
                if (!double.TryParse(BottomOffset, out value))
                {
                    return ThrowQuestion(CRevString.localStr(73019, "Offset for bottom limit is not valid. Please check the value."));
                }
            }
            if (CalculateHeight() <= 0.001)
            {
                return ThrowQuestion(CRevString.localStr(73020, "Top limit and Bottom limit with the offsets are not valid. Check the values."));
            }

            return true;
        }

        /// <summary>
        /// Setting AskQuestion true and then straight back to false leaves it false, so the next
        /// failure changes it again and the view is notified each time. Always returns false so
        /// callers can return its result directly.
        /// </summary>
        bool ThrowQuestion(string questionText)
        {
            Question = questionText;
            AskQuestion = true;
            AskQuestion = false;
            return false;
        }

        /// <summary>
        /// Returns true when no other selection area clashes with the entered code. The local
        /// 'valid' actually means a clash was found and is negated on return. Only families whose
        /// names start with Code (ignoring case) are examined. For each of their types, an instance
        /// other than the one being edited is compared in four ways: code or code-plus-description
        /// on either side. Example: entering "A1" clashes with an existing area whose code is "A1"
        /// or whose combined name is "A1".
        /// </summary>
        private bool ValidateCode()
        {
            bool valid = false;
            List<Family> familyList = ElementIter.Families(document, (BuiltInCategory)ElemType.SelectionArea);
            if (familyList.Count == 0)
            {
                return true;
            }

            foreach (var family in familyList)
            {
                if (family.Name.StartsWith(Code, StringComparison.OrdinalIgnoreCase))
                {
                    List<FamilySymbol> symbols = family.Symbols();
                    bool found = false;

                    foreach (var symbol in symbols)
                    {
                        var area = ElementIter.FamilyInstance(document, (BuiltInCategory)ElemType.SelectionArea, family.Name, symbol.Name);
                        if (area != null)
                        {
                            if (!area.Id.Equals(EditableArea?.Id))
                            {
                                CRevElementSettings settings = new CRevElementSettings(area);
                                string code = settings.value(ParamNameCode);
                                string description = settings.value(ParamNameDescription);
                                // An instance with no stored code falls back to its element name
                                // for the comparison.
                                if (string.IsNullOrEmpty(code))
                                {
                                    code = area.Name;
                                }
                                var excistingAreaName = description.Length > 0 ? code + " - " + description : code;
                                var newAreaName = !string.IsNullOrEmpty(Description) ? this.Code + " - " + this.Description : this.Code;

                                if (Code.Equals(code, StringComparison.OrdinalIgnoreCase) ||
                                    Code.Equals(excistingAreaName, StringComparison.OrdinalIgnoreCase) ||
                                    newAreaName.Equals(code, StringComparison.OrdinalIgnoreCase) ||
                                    newAreaName.Equals(excistingAreaName, StringComparison.OrdinalIgnoreCase))
                                {
                                    found = true;
                                    break;
                                }
                            }
                        }
                    }

                    // The first family with a match ends the search. With no area being edited,
                    // any match is a clash. When editing, a match counts as a clash only if this
                    // family does not contain the edited instance's type. Otherwise it is
                    // accepted.
                    if (found)
                    {
                        valid = true;
                        if (EditableArea == null)
                        { 
                            break;
                        }

                        ISet<ElementId> ids = family.GetFamilySymbolIds();
                        if (!ids.Contains(EditableArea.Symbol.Id))
                        {
                            break;
                        }

                        valid = false;
                        break;
                    }
                }
            }

            return !valid;
        }

        /// <summary>
        /// Closes the window with a true dialog result only when the command parameter is a Window,
        /// so the caller can read OperationId and start drawing the area. With any other parameter
        /// only OperationId changes.
        /// </summary>
        private void ExecuteDefineSelectionAreaCommand(object obj)
        {
            OperationId = SelectionAreaOperationId.DefineSelectionArea;
            if (obj is Window win)
            {
                win.DialogResult = true;
                win.Close();
            }
        }

        private bool CanExecuteDefineSelectionAreaCommand(object obj)
        {
            return true;
        }

        private void ExecuteSectionBoxesCommand(object obj)
        {
            OperationId = SelectionAreaOperationId.SelectSectionBox;
            if (obj is Window win)
            {
                win.DialogResult = true;
                win.Close();
            }
        }

        private bool CanExecuteSectionBoxesCommand(object obj)
        {
            return true;
        }

        private void ExecuteEditCommand(object obj)
        {
            OperationId = SelectionAreaOperationId.SelectSelectionArea;
            if (obj is Window win)
            {
                win.DialogResult = true;
                win.Close();
            }
        }

        private bool CanExecuteEditCommand(object obj)
        {
            return true;
        }

        /// <summary>
        /// Unlike the other commands this does not close the window. Closing is left to the OK path
        /// and its ConfirmOnOK validation.
        /// </summary>
        private void ExecuteSaveCommand(object obj)
        {
            OperationId = SelectionAreaOperationId.SaveChanges;
        }

        private bool CanExecuteSaveCommand(object obj)
        {
            return true;
        }
    }
}
