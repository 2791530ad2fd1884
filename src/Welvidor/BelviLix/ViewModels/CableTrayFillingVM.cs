/*
 * Drives a dialog for packing cables into a cable tray. Up to five slots each take a group of
 * checked systems. The user's choices become a CableTrayFillingConfigItem, which updatePreviewFunc
 * renders into a preview image and which config together with saveConfFileFunc stores as named
 * selection sets. Most setters and callbacks lead to UpdateCablesAndPreview, which rebuilds the
 * cable summary and the preview. Both steps do nothing while InUse is false, so the constructor
 * builds everything first and turns updates on only at its end. An optional reference cable tray
 * fixes the effective width and height and trims slot widths to fit; without one, the effective
 * width is the sum of the in-use slot widths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;
using Welvidor.WPFAPI.ViewModels;
using Welvidor.RevitAPI.Element;
using Welvidor.WPFAPI.Utils;
using Welvidor.WPFAPI.ViewModels.Generic;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Common.Data.Serialization;
using Autodesk.Revit.DB.Electrical;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using Welvidor.BelviLix.Features.Electrical;

namespace Welvidor.BelviLix.ViewModels
{
    public class CableTrayFillingVM : WindowVM
    {
        /// <summary>
        /// Keeps the name of the last loaded selection set across dialog instances, so
        /// InitSelectionSets can preselect it next time; matching is by name alone.
        /// </summary>
        public static string selectedSetVm;

        /// <summary>
        /// Used to resolve the reference cable tray element and its type.
        /// </summary>
        private Document document;
        private CableTrayFillingConfig config;
        /// <summary>
        /// Renders a config item and the selected cables into the preview; each refresh passes it a
        /// throwaway config item.
        /// </summary>
        private Func<CableTrayFillingConfigItem, Dictionary<string, List<CableData>>, System.Drawing.Image> updatePreviewFunc;
        /// <summary>
        /// Writes the configuration file; a false result counts as a failed save.
        /// </summary>
        private Func<bool> saveConfFileFunc;
        /// <summary>
        /// One dialog model is shared by the create and rename commands, so its input is cleared or
        /// prefilled before each use.
        /// </summary>
        private CRevStringInputDlgVM nameDlg;

        /// <summary>
        /// Shown through SelectedCablePacketsAmount; this is a plain field, so changing it raises
        /// no change notification.
        /// </summary>
        public int SelectedCablePacketsCount;
        /// <summary>
        /// Null or empty means no reference tray; otherwise it is the id that
        /// UpdateReferenceCableTray looks up in document, and that method clears it if it does not
        /// resolve to a cable tray.
        /// </summary>
        public string ReferenceCableTrayId;

        public CableTrayFillingVM(Document document, CableTrayFillingConfig config,
            CableTrayFillingConfigItem configItem,
            List<CRevSystemData> electricalSystems,
            List<CRevSystemData> teleDataSystems,
            Func<CableTrayFillingConfigItem, Dictionary<string, List<CableData>>, System.Drawing.Image> updatePreview,
            Func<bool> saveConfFile,
            Dictionary<string, List<CableData>> selectedCables,
            string referenceCableTrayId,
            int selectedCablePacketsCount,
            double scaleFactor)
        {
            // Keeps UpdateCables, UpdatePreview and the command guards inactive while the setters
            // below run, since several of them would otherwise render from a half-built state.
            InUse = false;
            this.document = document;
            this.config = config;
            this.updatePreviewFunc = updatePreview;
            this.saveConfFileFunc = saveConfFile;
            SelectedCables = selectedCables;
            // The scale factor starts at the caller's value; width and height start at 500 and 50
            // until a selection set, a reference tray or the slot widths replace them.
            ScaleFactor = new InputFieldVM<double>(
                                CRevString.localStr(41112, "Invalid format"),
                                new InputFieldVM<double>.ValidationDelegate(this.ValidateScaleFactor),
                                scaleFactor);
            EffectiveWidth = new InputFieldVM<int>(
                                CRevString.localStr(41112, "Invalid format"),
                                new InputFieldVM<int>.ValidationDelegate(this.ValidateEffectiveWidth),
                                500);
            EffectiveHeight = new InputFieldVM<int>(
                                CRevString.localStr(41112, "Invalid format"),
                                new InputFieldVM<int>.ValidationDelegate(this.ValidateHeight),
                                50);
            // Height edits refresh the preview directly, while width changes arrive through the
            // slot width callback.
            EffectiveHeight.ValueChanged += OnEffectiveHeightChanged;
            ShapeOfTray = CRevCableTrayShape.eTwoDimensions;
            ShowWeightPerMeter = true;
            ShowSlotWidths = true;
            ShowSlotFillingRatios = true;
            this.SelectedCablePacketsCount = selectedCablePacketsCount;
            // Due to some strange reason view can be displayed as empty table if it is intialized lazily
            // as property or if it is initialized in the method where it is used.
            List<CableTrayFillingSlotsVM> slots = new List<CableTrayFillingSlotsVM>();
            // The five slots differ only in header and in the boolean, which is true for the first
            // slot only. Each slot gets callbacks that pass back its own header, and the handlers
            // find the slot by comparing Header strings, so headers must stay unique.
            slots.Add(new CableTrayFillingSlotsVM(electricalSystems, teleDataSystems, CRevString.localStr(73654, "Slot") + " 1",
                true, thisSlot => UpdateCablesAndPreview(thisSlot), thisSlot => SelectAllAvailableSystemsInSlot(thisSlot), SlotWidthUpdated));
            slots.Add(new CableTrayFillingSlotsVM(electricalSystems, teleDataSystems, CRevString.localStr(73654, "Slot") + " 2",
                false, thisSlot => UpdateCablesAndPreview(thisSlot), thisSlot => SelectAllAvailableSystemsInSlot(thisSlot), SlotWidthUpdated));
            slots.Add(new CableTrayFillingSlotsVM(electricalSystems, teleDataSystems, CRevString.localStr(73654, "Slot") + " 3",
                false, thisSlot => UpdateCablesAndPreview(thisSlot), thisSlot => SelectAllAvailableSystemsInSlot(thisSlot), SlotWidthUpdated));
            slots.Add(new CableTrayFillingSlotsVM(electricalSystems, teleDataSystems, CRevString.localStr(73654, "Slot") + " 4",
                false, thisSlot => UpdateCablesAndPreview(thisSlot), thisSlot => SelectAllAvailableSystemsInSlot(thisSlot), SlotWidthUpdated));
            slots.Add(new CableTrayFillingSlotsVM(electricalSystems, teleDataSystems, CRevString.localStr(73654, "Slot") + " 5",
                false, thisSlot => UpdateCablesAndPreview(thisSlot), thisSlot => SelectAllAvailableSystemsInSlot(thisSlot), SlotWidthUpdated));
            Slots = new ListCollectionView(slots);
            OkCommand = new RelayCommand(this.OkCmdExecute, this.CanOkCmdExecute);
            SaveCommand = new RelayCommand(this.SaveCmdExecute);
            LoadCommand = new RelayCommand(this.LoadCmdExecute);
            CreateCommand = new RelayCommand(this.CreateCmdExecute);
            DeleteCommand = new RelayCommand(this.DeleteCmdExecute, this.CanDeleteCmdExecute);
            RenameCommand = new RelayCommand(this.RenameCmdExecute, this.CanRenameCmdExecute);
            UpdatePreviewCommand = new RelayCommand(this.UpdatePreviewCmdExecute);
            this.DeselectCableTrayCmd = new RelayCommand(this.DeselectCableTrayCmdExecute, this.CanDeselectCableTrayCmdExecute);
            nameDlg = new CRevStringInputDlgVM();
            this.nameDlg.Tittle = CRevString.localStr(73690, "Selection Set Name");
            this.nameDlg.Message = CRevString.localStr(73692, "Name:");
            SetPropertyValue(() => SelectionSetNameDlg, nameDlg);
            // The selection change handler is attached before the remembered set is selected, so
            // that set is applied here; an explicit configItem is applied afterwards and wins.
            this.InitSelectionSets(config);
            if (configItem != null)
            {
                ApplyConfig(configItem);
            }
            else
            {
                // Without a configItem, the caller's scale factor is written again because a
                // remembered set loaded above may have replaced it.
                ScaleFactor.Value = scaleFactor;
            }
            this.ReferenceCableTrayId = referenceCableTrayId;
            // Runs while InUse is still false, so its refresh calls do nothing; the first cable
            // list and preview come from OnWindowLoaded.
            this.UpdateReferenceCableTray();
            this.InUse = true;
        }

        /// <summary>
        /// Holds one SimpleItemVM per stored set, labelled by Text1 with the config item as
        /// Attachment; its current item is the set that save, rename, delete and window close act
        /// on.
        /// </summary>
        public ListCollectionView SelectionSetList
        {
            get { return PropertyValue(() => SelectionSetList); }
            set { SetPropertyValue(() => SelectionSetList, value); }
        }

        public ListCollectionView Slots
        {
            get { return PropertyValue(() => Slots); }
            set { SetPropertyValue(() => Slots, value); }
        }

        public System.Drawing.Image PreviewImage
        {
            get { return PropertyValue(() => PreviewImage); }
            set { SetPropertyValue(() => PreviewImage, value); }
        }

        public bool ShowSaveConfError
        {
            get { return PropertyValue(() => ShowSaveConfError); }
            set { SetPropertyValue(() => ShowSaveConfError, value); }
        }

        public bool ShowWeightPerMeter
        {
            get { return PropertyValue(() => ShowWeightPerMeter); }
            set
            {
                SetPropertyValue(() => ShowWeightPerMeter, value);
                // Each display toggle re-renders the preview; this is skipped while InUse is
                // false.
                UpdatePreview();
            }
        }

        public bool ShowSlotWidths
        {
            get { return PropertyValue(() => ShowSlotWidths); }
            set
            {
                SetPropertyValue(() => ShowSlotWidths, value);
                UpdatePreview();
            }
        }

        public bool ShowSlotFillingRatios
        {
            get { return PropertyValue(() => ShowSlotFillingRatios); }
            set
            {
                SetPropertyValue(() => ShowSlotFillingRatios, value);
                UpdatePreview();
            }
        }

        public InputFieldVM<double> ScaleFactor
        {
            get { return PropertyValue(() => ScaleFactor); }
            set { SetPropertyValue(() => ScaleFactor, value); }
        }

        public InputFieldVM<int> EffectiveWidth
        {
            get { return PropertyValue(() => EffectiveWidth); }
            set { SetPropertyValue(() => EffectiveWidth, value); }
        }

        public InputFieldVM<int> EffectiveHeight
        {
            get { return PropertyValue(() => EffectiveHeight); }
            set { SetPropertyValue(() => EffectiveHeight, value); }
        }

        public CRevCableTrayShape ShapeOfTray
        {
            get { return PropertyValue(() => ShapeOfTray); }
            set
            {
                SetPropertyValue(() => ShapeOfTray, value);
                UpdatePreview();
            }
        }

        public CRevStringInputDlgVM SelectionSetNameDlg
        {
            get { return PropertyValue(() => SelectionSetNameDlg); }
            set { SetPropertyValue(() => SelectionSetNameDlg, value); }
        }

        /// <summary>
        /// Computed on every read from SelectedCablePacketsCount; for example, 3 gives "3 "
        /// followed by the localized word.
        /// </summary>
        public string SelectedCablePacketsAmount
        {
            get
            {
                return SelectedCablePacketsCount.ToString() + " " + CRevString.localStr(73656, "selected");
            }
        }

        public ListCollectionView Cables
        {
            get { return PropertyValue(() => Cables); }
            set { SetPropertyValue(() => Cables, value); }
        }
        public CRevImageItemVM CableTrayReferenceItem
        {
            get { return PropertyValue(() => CableTrayReferenceItem); }
            set { SetPropertyValue(() => CableTrayReferenceItem, value); }
        }
        /// <summary>
        /// Maps a system code to the cables selected for it; UpdateCables counts only entries whose
        /// key is checked in an in-use slot.
        /// </summary>
        public Dictionary<string, List<CableData>> SelectedCables
        {
            get { return PropertyValue(() => SelectedCables); }
            set { SetPropertyValue(() => SelectedCables, value); }
        }
       
        #region Commands

        public RelayCommand OkCommand { get; private set; }
        public RelayCommand UpdatePreviewCommand { get; private set; }
        public RelayCommand LoadCommand { get; private set; }
        public RelayCommand SaveCommand { get; private set; }
        public RelayCommand CreateCommand { get; private set; }
        public RelayCommand DeleteCommand { get; private set; }
        public RelayCommand RenameCommand { get; private set; }
        public RelayCommand UpdateCablesLstCmd { get; private set; }
        public RelayCommand DeselectCableTrayCmd { get; private set; }

        #endregion Commands
        /// <summary>
        /// Set on window close to the current set's item with the dialog state synced into it; it
        /// is not written to the config file at that point.
        /// </summary>
        public CableTrayFillingConfigItem SelectedConfigItem { get; private set; }
        private void OnEffectiveHeightChanged(object sender, EventArgs e)
        {
            UpdatePreview();
        }

        /// <summary>
        /// Replaces the cable and tray selection on an open dialog and recomputes the reference
        /// tray, which may lock width and height again, before refreshing.
        /// </summary>
        public void InitUserSelections(Dictionary<string, List<CableData>> selectedCables, string referenceCableTrayId, int selectedCablePacketsCount)
        {
            SelectedCables = selectedCables;
            this.ReferenceCableTrayId = referenceCableTrayId;
            this.SelectedCablePacketsCount = selectedCablePacketsCount;
            UpdateReferenceCableTray();
            UpdateCablesAndPreview(null);
        }

        #region ViewModelHooks

        public override void OnWindowLoaded()
        {
            base.OnWindowLoaded();
            // First real refresh, since the constructor's refreshes ran while InUse was false.
            UpdateCablesAndPreview(null);
        }

        public override void OnWindowClosed(bool result)
        {
            // On any close result, copies the dialog state into the current set's item in memory
            // without saving, so the caller can read it from SelectedConfigItem.
            var selectedConfigItem = SelectionSetList.CurrentItem as SimpleItemVM<CableTrayFillingConfigItem>;
            if (selectedConfigItem != null)
            {
                CableTrayFillingConfigItem currentConfigItem = selectedConfigItem.Attachment;
                SynchToConfig(ref currentConfigItem);
                SelectedConfigItem = currentConfigItem;
            }
            base.OnWindowClosed(result);
        }

        #endregion ViewModelHooks

        #region Command Handling

        #region CMD_Ok

        private void OkCmdExecute(Object param)
        {
        }

        private bool CanOkCmdExecute(object param)
        {
            // Disabled until the constructor has finished.
            if (!InUse)
                return false;

            // A valid effective width already implies that every in-use slot has a nonzero width
            // and that the widths add up to it.
            if (!this.EffectiveWidth.IsValueValid) // Effective width is invalid
            {
                return false;
            }

            var createSlotsVM = 
                from item in (Slots.Cast<CableTrayFillingSlotsVM>())
                where item.SlotInUse == true
                select item;

            var slotInUseCount = createSlotsVM.Count();
            if(slotInUseCount == 0) // Slot table is empty
            {
                return false;
            }

            return true;
        }

        #endregion CMD_Ok

        #region CMD_Save

        private void SaveCmdExecute(Object param)
        {
            // Overwrites the current set's item with the dialog state, then saves it; the file is
            // written only if SaveItem succeeds.
            var selectedConfigItem = SelectionSetList.CurrentItem as SimpleItemVM<CableTrayFillingConfigItem>;
            if (selectedConfigItem != null)
            {
                CableTrayFillingConfigItem saveConfigItem = selectedConfigItem.Attachment;
                SynchToConfig(ref saveConfigItem);
                if (!this.config.SaveItem(saveConfigItem) || !this.saveConfFileFunc())
                {
                    // Pulses the error flag: it ends false, but each failure produces a new true
                    // transition that a bound view can react to.
                    ShowSaveConfError = true;
                    ShowSaveConfError = false;
                }
            }
        }

        #endregion CMD_Save

        #region CMD_Load

        private void LoadCmdExecute(Object param)
        {
            LoadSelectionSet();
        }

        #endregion CMD_Load

        #region CMD_Create

        private void CreateCmdExecute(Object param)
        {
            // Clears input left in the shared dialog by an earlier create or rename.
            this.SelectionSetNameDlg.InputValue1 = string.Empty;
            this.SelectionSetNameDlg.IsOpen = true;
            // Any result other than OK aborts without changing the config or the list.
            if (this.SelectionSetNameDlg.DialogResult != MessageBoxResults.OK)
            {
                return;
            }
            // A fresh GUID string is the id, so set names need not be unique.
            var item = new CableTrayFillingConfigItem(SelectionSetNameDlg.InputValue1, Guid.NewGuid().ToString());
            SynchToConfig(ref item);
            // Saves before touching the list, so on failure the list shows nothing new.
            if (!config.SaveItem(item) || !saveConfFileFunc())
            {
                ShowSaveConfError = true;
                ShowSaveConfError = false;
                return;
            }
            // Adding through the view's add/commit pair keeps the Text1 sort; moving current to
            // the new entry fires CurrentChanged, which reloads the state just synced into it.
            var createdItem = SelectionSetList.AddNewItem(new SimpleItemVM<CableTrayFillingConfigItem>(SelectionSetNameDlg.InputValue1, item)) as SimpleItemVM<CableTrayFillingConfigItem>;
            SelectionSetList.CommitNew();
            SelectionSetList.MoveCurrentTo(createdItem);
        }

        #endregion CMD_Create

        #region CMD_Delete

        private void DeleteCmdExecute(Object param)
        {
            var selectedConfigItem = SelectionSetList.CurrentItem as SimpleItemVM<CableTrayFillingConfigItem>;
            if (selectedConfigItem != null)
            {
                CableTrayFillingConfigItem currentConfigItem = selectedConfigItem.Attachment;
                if (currentConfigItem != null)
                {
                    // The list entry is removed only when both the config deletion and the file
                    // write succeed; moving to the first entry then loads that set.
                    if (config.DeleteItem(currentConfigItem.Id) && saveConfFileFunc())
                    {
                        SelectionSetList.Remove(selectedConfigItem);
                        SelectionSetList.MoveCurrentToFirst();
                    }
                }
            }
        }

        private bool CanDeleteCmdExecute(object param)
        {
            if (!InUse)
                return false;

            // With one set or none left, delete is disabled, so this command never empties the
            // list.
            if (SelectionSetList.Count <= 1)
                return false;
            return true;
        }

        #endregion CMD_Delete

        #region CMD_Rename

        private void RenameCmdExecute(Object param)
        {
            var selectedConfigItem = SelectionSetList.CurrentItem as SimpleItemVM<CableTrayFillingConfigItem>;
            if (selectedConfigItem != null)
            {
                CableTrayFillingConfigItem currentConfigItem = selectedConfigItem.Attachment;
                if (currentConfigItem != null)
                {
                    // Prefills the dialog with the current label.
                    this.SelectionSetNameDlg.InputValue1 = selectedConfigItem.Text1;
                    this.SelectionSetNameDlg.IsOpen = true;
                    if (this.SelectionSetNameDlg.DialogResult != MessageBoxResults.OK)
                    {
                        return;
                    }
                    // The new name is set on the item before saving; the list label changes only
                    // when both saves succeed.
                    currentConfigItem.Name = this.SelectionSetNameDlg.InputValue1;
                    if (config.SaveItem(currentConfigItem) && saveConfFileFunc())
                    {
                        selectedConfigItem.Text1 = currentConfigItem.Name;
                    }
                }
            }
        }

        private bool CanRenameCmdExecute(object param)
        {
            if (!InUse)
                return false;
            return true;
        }

        #endregion CMD_Rename

        #region CMD_UpdatePreview

        /// <summary>
        /// A non-empty header means that slot's checkboxes changed. Its checked systems are first
        /// unchecked in the other slots, so each system ends up in one slot; then the cable list
        /// and preview are rebuilt. Callers that changed no selection pass null.
        /// </summary>
        private void UpdateCablesAndPreview(String CurrentSelectedSlot)
        {
            if(!String.IsNullOrEmpty(CurrentSelectedSlot))
            {
                DeSelectSameItemInOldSlot(CurrentSelectedSlot);
            }
            UpdateCables();
            UpdatePreview();
        }

        private void SlotWidthUpdated()
        {
            // Returns if EffectiveWidth has not been created yet.
            if (EffectiveWidth == null)
            {
                return;
            }
            // A reference tray fixes the effective width, so only validation is rerun to compare
            // it with the new slot widths.
            if (!string.IsNullOrEmpty(this.ReferenceCableTrayId))
            {
                // Update effective width of cable tray is readonly
                UpdateCablesAndPreview(null);
                EffectiveWidth.ForceValidation();
                return;
            }

            // Without a reference tray, the effective width becomes the sum of in-use slot widths:
            // slots 1 and 2 in use at 200 and 300, with slot 3 unused at 100, give 500.
            int effectiveWidth = 0;
            foreach (var item in Slots)
            {
                var slotVM = item as CableTrayFillingSlotsVM;
                if (slotVM.SlotInUse)
                {
                    effectiveWidth = effectiveWidth + slotVM.Width.Value;
                }
            }
            EffectiveWidth.Value = effectiveWidth;
            UpdateCablesAndPreview(null);
        }
        /// <summary>
        /// Checks, in the given slot, every system that no slot has checked yet, so unassigned
        /// systems move into it while systems already placed elsewhere stay where they are.
        /// </summary>
        private void SelectAllAvailableSystemsInSlot(String CurrentSelectedSlot)
        {
            if(!InUse)
            {
                return;
            }
            if (String.IsNullOrEmpty(CurrentSelectedSlot))
            {
                return;
            }

            HashSet<String> selectedSystemCodeList = new HashSet<String>();

            // Collect selected system codes
            foreach (var item1 in Slots)
            {
                // Reads every slot, including unused ones and the target slot itself, so any
                // system checked anywhere is left alone.
                var slotVM = item1 as CableTrayFillingSlotsVM;
                var systemTreeIn = slotVM.SystemTree;
                foreach (var treeItemVMIn in systemTreeIn.Items)
                {
                    foreach (var treeItemVM in treeItemVMIn.Nodes)
                    {
                        if(treeItemVM.IsChecked)
                        {
                            selectedSystemCodeList.Add(treeItemVM.Text2); // Text2 is system code
                        }
                    }
                }
            }

            // Select systems in current slot
            foreach(var item in this.Slots)
            {
                var slotVM = item as CableTrayFillingSlotsVM;
                if(slotVM.Header != CurrentSelectedSlot)
                {
                    continue;
                }
                var systemTreeIn = slotVM.SystemTree;
                foreach (var treeItemVMIn in systemTreeIn.Items)
                {
                    foreach (var treeItemVM in treeItemVMIn.Nodes)
                    {
                        if(!treeItemVM.IsChecked)
                        {
                            if(!selectedSystemCodeList.Contains(treeItemVM.Text2))
                            {
                                treeItemVM.IsChecked = true;
                            }
                        }
                    }
                }
                // Headers are unique, so only the first matching slot is changed.
                break;
            }

            UpdateCablesAndPreview(null);
        }

        private void UpdatePreview()
        {
            if (!InUse)
                return;
            // A throwaway item named "temp" carries the current state to the renderer and is never
            // saved.
            var configItem = new CableTrayFillingConfigItem("temp", "temp");
            SynchToConfig(ref configItem);
            this.PreviewImage = this.updatePreviewFunc(configItem, SelectedCables);
        }

        private void UpdatePreviewCmdExecute(Object param)
        {
            UpdatePreview();
        }

        #endregion CMD_UpdatePreview

        #region CMD_UpdateCables

        private void UpdateCables()
        {
            if (!InUse)
            {
                return;
            }
            // Counts cables by name across all active systems. Example: system S1 checked with
            // cables named A, A and B, and system S2 unchecked with cable A, give "2xA" and "1xB".
            List<string> listToBind = new List<string>();
            Dictionary<string, int> systemCodeUsage = new Dictionary<string, int>();
            Dictionary<string, string> activeSystemCode = GetActiveSystemCode();

            // Count active cable count
            foreach (var item in this.SelectedCables)
            {
                // Skips systems that no in-use slot has checked.
                if (!activeSystemCode.ContainsKey(item.Key))
                {
                    continue;
                }
                foreach (var subItem in item.Value)
                {
                    if (systemCodeUsage.ContainsKey(subItem.name))
                    {
                        systemCodeUsage[subItem.name]++;
                    }
                    else
                    {
                        systemCodeUsage.Add(subItem.name, 1);
                    }
                }
            }

            // Add them to the cable list
            foreach (var item in systemCodeUsage)
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(item.Value);
                builder.Append("x");
                builder.Append(item.Key);
                listToBind.Add(builder.ToString());
            }
            // Each call replaces the list with a new view instead of updating it in place.
            Cables = new ListCollectionView(listToBind);
        }

        #endregion CMD_UpdateCables

        #region CMD_DeselectCableTray

        private void DeselectCableTrayCmdExecute(Object param)
        {
            // Clearing the id and the item disables this command again; shape and the editable
            // height go back to their no-tray defaults.
            ReferenceCableTrayId = string.Empty;
            this.CableTrayReferenceItem = null;
            ShapeOfTray = CRevCableTrayShape.eTwoDimensions;
            EffectiveHeight.IsEnabled = true;
            // With an empty id, this recomputes the effective width from the slot widths through
            // SlotWidthUpdated.
            UpdateReferenceCableTray();
            UpdateCablesAndPreview(null);
        }

        /// <summary>
        /// Enabled only while a reference tray item is shown.
        /// </summary>
        private bool CanDeselectCableTrayCmdExecute(object param)
        {
            if (this.CableTrayReferenceItem == null)
            {
                return false;
            }
            return true;
        }

        #endregion CMD_DeselectCableTray

        #endregion Command Handling

        #region Selection sets

        private void InitSelectionSets(CableTrayFillingConfig config)
        {
            List<SimpleItemVM<CableTrayFillingConfigItem>> items = new List<SimpleItemVM<CableTrayFillingConfigItem>>();
            SimpleItemVM<CableTrayFillingConfigItem> defaultSet = null;
            // defaultSet ends up as the last item whose name equals the remembered name.
            foreach (var item in config.Items)
            {
                var vm = new SimpleItemVM<CableTrayFillingConfigItem>(item.Name, item);
                items.Add(vm);
                if (item.Name.Equals(selectedSetVm))
                {
                    defaultSet = vm;
                }
            }
            var selectionSetList = new ListCollectionView(items);
            this.SelectionSetList = selectionSetList;
            // Sorts by Text1, the visible label.
            this.SelectionSetList.SortDescriptions.Add(new SortDescription("Text1", ListSortDirection.Ascending));
            // Attached before moving current, so preselecting the remembered set loads it at once.
            this.SelectionSetList.CurrentChanged += OnSelectionSetChanged;
            if (defaultSet != null)
            {
                this.SelectionSetList.MoveCurrentTo(defaultSet);
            }
            this.SelectionSetList.Refresh();
        }

        private void OnSelectionSetChanged(object sender, EventArgs args)
        {
            LoadSelectionSet();
        }

        /// <summary>
        /// Also reached from the Load command, where it reapplies the current set and discards
        /// unsaved edits in the dialog.
        /// </summary>
        private void LoadSelectionSet()
        {
            var selectedConfigItem = SelectionSetList.CurrentItem as SimpleItemVM<CableTrayFillingConfigItem>;
            // Loading also stores the set name in selectedSetVm and, with a reference tray, trims
            // slot widths to the tray's effective width.
            if (selectedConfigItem != null && selectedConfigItem.Attachment != null)
            {
                ApplyConfig(selectedConfigItem.Attachment);
                selectedSetVm = selectedConfigItem.Text1;
                UpdateSlotWidths();
            }
        }

        #endregion Selection sets

        #region Config sync

        /// <summary>
        /// Copies a set into the dialog; once InUse is true, each setter here refreshes the
        /// preview.
        /// </summary>
        private void ApplyConfig(CableTrayFillingConfigItem configItem)
        {
            this.ShowWeightPerMeter = configItem.ShowWeightPerMeter;
            this.ShowSlotWidths = configItem.ShowSlotWidths;
            this.ShowSlotFillingRatios = configItem.ShowSlotFillingRatios;
            this.ShapeOfTray = (CRevCableTrayShape)configItem.Shape;
            ScaleFactor.Value = configItem.ScaleFactor;
            // While a reference tray locks the height, the tray's height is kept instead of the
            // stored one.
            if (EffectiveHeight.IsEnabled)
            {
                // Value is saved if user elects to change configuration during query.
                EffectiveHeight.Value = configItem.EffectiveHeight;
            }

            // View slot i takes config slot i + 1; slots with no stored item keep their current
            // state.
            for (int i = 0; i < Slots.Count; i++)
            {
                CableTraySlotItem configSlot = null;
                if (configItem.GetSlotItem(i + 1, out configSlot))
                {
                    var slotVm = Slots.GetItemAt(i) as CableTrayFillingSlotsVM;
                    slotVm.ApplyConfig(configSlot);
                }
            }
        }
        private void SynchToConfig(ref CableTrayFillingConfigItem configItem)
        {
            // Slot items are appended below, so they are cleared first; otherwise syncing into an
            // existing set would duplicate its slots.
            configItem.Clear();
            configItem.ShowWeightPerMeter = ShowWeightPerMeter;
            configItem.ShowSlotWidths = ShowSlotWidths;
            configItem.ShowSlotFillingRatios = ShowSlotFillingRatios;
            configItem.EffectiveWidth = EffectiveWidth.Value;
            configItem.EffectiveHeight = EffectiveHeight.Value;
            configItem.Shape = (int)ShapeOfTray;
            configItem.ScaleFactor = ScaleFactor.Value;
            configItem.ReferenceCableTrayId = ReferenceCableTrayId;

            // Slot numbers start at 1 and follow view order, matching the lookup in ApplyConfig.
            int index = 1;
            var slotViewModels = Slots.Cast<CableTrayFillingSlotsVM>();
            foreach (var slot in slotViewModels)
            {
                var slotConfig = new CableTraySlotItem(index);
                slot.SynchToConfig(ref slotConfig);
                configItem.SlotItems.Add(slotConfig);
                ++index;
            }
        }

        #endregion Config sync

        /// <summary>
        /// Return system code to slot name mapping
        /// </summary>
        /// <returns></returns>
        #region Private methods
        private Dictionary<string, string> GetActiveSystemCode()
        {
            // Each code maps to the first in-use slot, in list order, that has it checked; unused
            // slots are skipped, so their checked systems add no cables.
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (var item1 in Slots)
            {
                var slotVM = item1 as CableTrayFillingSlotsVM;
                if(slotVM.SlotInUse == false)
                {
                    continue;
                }
                var systemTreeIn = slotVM.SystemTree;
                foreach (var treeItemVMIn in systemTreeIn.Items)
                {
                    foreach (var treeItemVM in treeItemVMIn.Nodes)
                    {
                        if (treeItemVM.IsChecked && result.ContainsKey(treeItemVM.Text2) == false)
                        {
                            result.Add(treeItemVM.Text2, slotVM.Header);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Unchecks, in the other slots, a system that is also checked in the given slot.
        /// </summary>
        private void DeSelectSameItemInOldSlot(String CurrentSelectedSlot)
        {
            if (!InUse)
            {
                return;
            }
            if(String.IsNullOrEmpty(CurrentSelectedSlot))
            {
                return;
            }

            // Codes checked in the given slot only.
            List<String> selectedSystemCodeList1 = new List<String>();
            // Collect selected system codes
            foreach (var item1 in Slots)
            {
                var slotVM = item1 as CableTrayFillingSlotsVM;
                if(slotVM.Header != CurrentSelectedSlot)
                {
                    continue;
                }
                var systemTreeIn = slotVM.SystemTree;
                foreach (var treeItemVMIn in systemTreeIn.Items)
                {
                    foreach (var treeItemVM in treeItemVMIn.Nodes)
                    {
                        if (treeItemVM.IsChecked)
                        {
                            selectedSystemCodeList1.Add(treeItemVM.Text2); // Text2 is system code
                        }
                    }
                }
                break;
            }

            // Nothing is checked in that slot, so there is nothing to remove elsewhere.
            if(selectedSystemCodeList1.Count == 0)
            {
                return;
            }

            // Deselect systems in other slot
            foreach (var item1 in Slots)
            {
                var slotVM = item1 as CableTrayFillingSlotsVM;
                if(slotVM.Header == CurrentSelectedSlot)
                {
                    continue;
                }
                var systemTreeIn = slotVM.SystemTree;
                foreach (var treeItemVMIn in systemTreeIn.Items)
                {
                    foreach (var treeItemVM in treeItemVMIn.Nodes)
                    {
                        if (treeItemVM.IsChecked)
                        {
                            String itemSystemCode = treeItemVM.Text2;
                            if(selectedSystemCodeList1.Contains(itemSystemCode))
                            {
                                treeItemVM.IsChecked = false;
                                // Returns after unchecking the first matching node found in slot
                                // order.
                                return;
                            }
                        }
                    }
                }
            }
        }

        private void UpdateReferenceCableTray()
        {
            // Without a reference tray, the width comes from the slots.
            if (string.IsNullOrEmpty(ReferenceCableTrayId))
            {
                SlotWidthUpdated();
                return;
            }
            // An id that does not resolve, or that resolves to something other than a cable tray,
            // is cleared, and width and height stay editable.
            var cableTrayElement = document.GetElement(ReferenceCableTrayId);
            if (cableTrayElement == null)
            {
                ReferenceCableTrayId = string.Empty;
                return;
            }
            if(ElemId.GetCategoryValue(cableTrayElement.Category.Id) != (long)BuiltInCategory.OST_CableTray)
            {
                ReferenceCableTrayId = string.Empty;
                return;
            }
            var cableTray = cableTrayElement as CableTray;
            var cableTrayType = document.GetElement(cableTray.GetTypeId()) as CableTrayType;
            var imageSize = new System.Drawing.Size(30, 30);
            CableTrayReferenceItem = new CRevImageItemVM(cableTrayType.GetPreviewImage(imageSize), cableTrayType.FamilyName, 
                cableTrayType.Name + " (" + ElemId.ValueToStr(cableTray.Id) + ")", ElemId.GetValue(cableTray.Id));
            // Round trays are drawn in two dimensions; rectangular trays switch to three
            // dimensions unless three dimensions with slots is already chosen.
            var shapeType = cableTray.GetShapeType();
            if (shapeType == CableTrayShape.Round)
            {
                ShapeOfTray = CRevCableTrayShape.eTwoDimensions;
            }
            else if (shapeType == CableTrayShape.Rectangular &&
                (ShapeOfTray != CRevCableTrayShape.eThreeDimensionsWithSlots))
            {
                ShapeOfTray = CRevCableTrayShape.eThreeDimensions;
            }

            double effectiveWidth = 0; //mm
            double effectiveHeight = 0; //mm
            // Non-positive dimensions leave the current width and height unchanged and keep the
            // height editable.
            CableTrayFilling.GetEffectiveDimensions(cableTrayElement, out effectiveWidth, out effectiveHeight);
            if (effectiveWidth <= 0 || effectiveHeight <= 0)
            {
                return;
            }
            // Cast to whole millimetres, so 299.7 becomes 299; the height then stays locked until
            // the tray is deselected.
            EffectiveWidth.Value = (int)effectiveWidth;
            EffectiveHeight.Value = (int)effectiveHeight;
            EffectiveHeight.IsEnabled = false;
            UpdateSlotWidths();
        }

        /// <summary>
        /// Fits in-use slot widths into the fixed effective width in slot order: each slot is cut
        /// to what remains, and any leftover goes to the last in-use slot.
        /// </summary>
        private void UpdateSlotWidths()
        {
            if (string.IsNullOrEmpty(ReferenceCableTrayId))
            {
                return;
            }
            // Example: width 400 with slots at 300, 200 and 100 gives 300, 100 and 0. Width 600
            // with two slots at 200 grows the second to 400.
            int remainingWidth = EffectiveWidth.Value;
            CableTrayFillingSlotsVM lastActiveSlot = null;
            foreach (var item in Slots)
            {
                var slotVM = item as CableTrayFillingSlotsVM;
                if (slotVM.SlotInUse)
                {
                    lastActiveSlot = slotVM;
                    if (remainingWidth <= 0)
                    {
                        slotVM.Width.Value = 0;
                    }
                    else if (remainingWidth < slotVM.Width.Value)
                    {
                        slotVM.Width.Value = remainingWidth;
                    }
                    remainingWidth -= slotVM.Width.Value;
                }
            }
            if (lastActiveSlot != null && remainingWidth > 0)
            {
                lastActiveSlot.Width.Value = lastActiveSlot.Width.Value + remainingWidth;
            }
        }

        /// <summary>
        /// Valid only if every in-use slot has a nonzero width and their sum equals val exactly;
        /// unused slots are ignored.
        /// </summary>
        private bool ValidateEffectiveWidth(int val, out String str)
        {
            str = String.Empty;
            int sumSlotWidths = 0;
            // Check values with active slots
            foreach (var item in Slots)
            {
                var slotVM = item as CableTrayFillingSlotsVM;
                if (slotVM.SlotInUse)
                {
                    if(slotVM.Width.Value == 0)
                    {
                        str = CRevString.localStr(73655, "Used slot width is zero");
                        return false;
                    }
                    sumSlotWidths = sumSlotWidths + slotVM.Width.Value;
                }
            }

            if (val != sumSlotWidths)
            {
                str = CRevString.localStr(73694, "Combined slot widths do not match the effective width");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts 0 through 500 inclusive; otherwise the range text is returned as the message.
        /// </summary>
        private bool ValidateHeight(int val, out String str)
        {
            if (0 <= val && val <= 500)
            {
                str = "";
                return true;
            }
            str = "1 ... 500";
            return false;
        }

        /// <summary>
        /// Accepts 0.04 through 200 inclusive; otherwise the range text is returned as the message.
        /// </summary>
        private bool ValidateScaleFactor(double val, out String str)
        {
            if (0.04 <= val && val <= 200)
            {
                str = "";
                return true;
            }
            str = "0.04 ... 200";
            return false;
        }
        #endregion Private methods
    }
}
