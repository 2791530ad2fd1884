/*
 * Backs a dialog that maps a model parameter to a schematic parameter for one or more categories,
 * with a direction flag that decides which side is copied to the other. ParameterMapItemVM holds
 * one mapping: its two parameters, its sorted list of category clones, two mutually exclusive
 * group options, and the validation flags that CheckParameterCompatibility sets.
 * ParameterMappingEditVM edits one such item at a time: Open takes the item from a delegate and
 * keeps a clone as a backup. While it is open, selection events from the two parameter lists and
 * the category list write into the item. Accept or Cancel then hands the result to CommitFunc, and
 * on cancel the item is restored from the backup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using CQpd;
using MagiQpdSrv;
using Welvidor.BelviLix.GUI.Utility;
using Welvidor.BelviLix.Interop.Utils;
using Welvidor.WPFAPI.Utils;
using Welvidor.WPFAPI.ViewModels;
using Welvidor.WPFAPI.ViewModels.Utils;

namespace Welvidor.BelviLix.ViewModels
{
	/// <summary>
	/// One editable mapping row; each instance takes the next value of the static counter as its
	/// Id.
	/// </summary>
	public class ParameterMapItemVM : SimpleItemVM 
	{
		public event EventHandler DirectionChanged;
		/// <summary>
		/// Builds a new instance on every read, so each access also uses up an Id.
		/// </summary>
		public static ParameterMapItemVM Empty => new ParameterMapItemVM();
        public CRevParameterItemVM LocalParameter
        {
            get { return PropertyValue(() => LocalParameter); }
            set { SetPropertyValue(() => LocalParameter, value); }
        }

        public CRevParameterItemVM RemoteParameter
        {
            get { return PropertyValue(() => RemoteParameter); }
            set { SetPropertyValue(() => RemoteParameter, value); }
        }

        /// <summary>
        /// The direction also controls the visibility flags, and the two group-option getters
        /// return false while these are off. The stored option values survive a switch to remote
        /// and come back when the direction returns to local. DirectionChanged is raised only when
        /// the value actually changes.
        /// </summary>
        public bool FromLocal
        {
            get { return PropertyValue(() => FromLocal); }
            set
            {
                var oldValue = FromLocal;
                SetPropertyValue(() => FromLocal, value);
                if (!FromLocal)
                {
                    IsSumGroupValueVisible = false;
                    IsCopyValueToGroupElementsVisible = false;
                }
                else
                {
                    IsSumGroupValueVisible = true;
                    IsCopyValueToGroupElementsVisible = true;
                }
                if (oldValue != value)
                {
                    DirectionChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Setting this true clears CopyValueToGroupElements, and that setter in turn clears this
        /// one, so at most one option reads true. The getter reports false while the option is
        /// hidden, whatever value is stored.
        /// </summary>
        public bool SumGroupValue
        {
	        get
	        {
		        if (!IsSumGroupValueVisible)
		        {
			        return false;
		        }
		        return PropertyValue(() => SumGroupValue);
	        }
	        set
			{
				SetPropertyValue(() => SumGroupValue, value);
				if (SumGroupValue)
				{
					CopyValueToGroupElements = false;
				}
			}
		}
        public bool IsSumGroupValueVisible
        {
	        get { return PropertyValue(() => IsSumGroupValueVisible); }
	        set { SetPropertyValue(() => IsSumGroupValueVisible, value); }
        }

        /// <summary>
        /// Mirror of SumGroupValue: reads false while hidden, and setting it true clears
        /// SumGroupValue.
        /// </summary>
        public bool CopyValueToGroupElements
        {
	        get
	        {
		        if (!IsCopyValueToGroupElementsVisible)
		        {
			        return false;
		        }
		        return PropertyValue(() => CopyValueToGroupElements);
	        }
	        set
			{
				SetPropertyValue(() => CopyValueToGroupElements, value);
				if (CopyValueToGroupElements)
				{
					SumGroupValue = false;
				}
			}
		}
        public bool IsCopyValueToGroupElementsVisible
        {
	        get { return PropertyValue(() => IsCopyValueToGroupElementsVisible); }
	        set { SetPropertyValue(() => IsCopyValueToGroupElementsVisible, value); }
        }

        /// <summary>
        /// Set by CheckParameterCompatibility for a storage-type mismatch. It is only a warning and
        /// does not make the check fail.
        /// </summary>
        public bool WarnDatatype
        {
            get { return PropertyValue(() => WarnDatatype); }
            set { SetPropertyValue(() => WarnDatatype, value); }
        }

        /// <summary>
        /// Set by CheckParameterCompatibility when a group option cannot be used with the chosen
        /// parameters; this is what blocks acceptance.
        /// </summary>
        public bool GroupErrorDatatype
        {
            get { return PropertyValue(() => GroupErrorDatatype); }
            set { SetPropertyValue(() => GroupErrorDatatype, value); }
        }

        public string GroupErrorText
        {
            get { return PropertyValue(() => GroupErrorText); }
            set { SetPropertyValue(() => GroupErrorText, value); }
        }

        public IList<SimpleItemVM> Categories => cats;

	    /// <summary>
	    /// One category shows its Text1, several show the localized word followed by the count
	    /// (e.g. three give "Multiple (3)"), and none gives "-".
	    /// </summary>
	    public string CategoryNames
	    {
		    get
		    {
			    if (Categories?.Count == 1)
			    {
				    return Categories[0].Text1;
			    }
			    if (Categories?.Count > 0)
			    {
				    return CRevString.localStr(34156, "Multiple") + " (" + Categories.Count + ")";
			    }
			    return "-";
		    }
	    }
		public RelayCommand SwitchDirection { get; private set; }

		/// <summary>
		/// FromLocal is set before the group options so the visibility flags are already true when
		/// their setters run.
		/// </summary>
		public ParameterMapItemVM()
		{
			Id = count++;
			SwitchDirection = new RelayCommand((p) => FromLocal = !FromLocal);
			FromLocal = true;
			IsActive = false;
			WarnDatatype = false;
			cats = new ObservableCollection<SimpleItemVM>();
			CopyValueToGroupElements = false;
			SumGroupValue = false;
		}
		
        public ParameterMapItemVM(SimpleItemVM category, CRevParameterItemVM localParam, CRevParameterItemVM remoteParam, bool sumGroupValue, bool copyGroupValue, bool fromLocal = true) : this(localParam, remoteParam, sumGroupValue, copyGroupValue, fromLocal)
        {
            AddCategory(category);
        }

        public ParameterMapItemVM(List<SimpleItemVM> categories, CRevParameterItemVM localParam, CRevParameterItemVM remoteParam, bool sumGroupValue, bool copyGroupValue, bool fromLocal = true) : this(localParam, remoteParam, sumGroupValue, copyGroupValue, fromLocal)
        {
            if (categories != null)
            {
                foreach (var cat in categories)
                {
                    AddCategory(cat);
                }
            }
        }

		/// <summary>
		/// The order matters when both options are passed true: CopyValueToGroupElements is set
		/// last and clears SumGroupValue, so copy wins. With fromLocal false, both getters read
		/// false, because the options start hidden.
		/// </summary>
		protected ParameterMapItemVM(CRevParameterItemVM localParam, CRevParameterItemVM remoteParam, bool sumGroupValue, bool copyGroupValue, bool fromLocal = true) : this()
        {
            FromLocal = fromLocal;
            LocalParameter = localParam;
            RemoteParameter = remoteParam;
	        SumGroupValue = sumGroupValue;
	        CopyValueToGroupElements = copyGroupValue;
        }
		
        /// <summary>
        /// Only checks when both parameters carry a parameterInstance; otherwise both flags end
        /// false and the mapping counts as compatible. The return value reflects only the group
        /// error, so a datatype warning alone still lets the mapping be accepted.
        /// </summary>
        public bool CheckParameterCompatibility()
        {
            var typeMismatch = false;
			var groupChangeImpossible = false;
			if (LocalParameter?.parameterInstance != null && RemoteParameter?.parameterInstance != null)
            {
				if (SumGroupValue)
				{
					if (!(LocalParameter?.IsInstance ?? false) || !(RemoteParameter?.IsInstance ?? false))
					{
						groupChangeImpossible = true;
					}
					// Totals need both sides Double or both sides Integer; a Double paired with an
					// Integer fails.
					if (LocalParameter.parameterInstance.StorageType != StorageType.Double || RemoteParameter.parameterInstance.StorageType != StorageType.Double)
					{
						if (LocalParameter.parameterInstance.StorageType != StorageType.Integer || RemoteParameter.parameterInstance.StorageType != StorageType.Integer)
						{
							groupChangeImpossible = true;
						}
					}
					if (groupChangeImpossible)
					{
						GroupErrorText = CRevString.localStr(66190, "When calculating totals for devices groups, only number value instance parameters are permitted.");
					}
				}
				else if (CopyValueToGroupElements)
				{
					if (!(LocalParameter?.IsInstance ?? false) || !(RemoteParameter?.IsInstance ?? false))
					{
						groupChangeImpossible = true;
						GroupErrorText = CRevString.localStr(66188, "When copy value for all symbol group elements has been checked then only instance parameters are allowed.");
					}
				}
				else
				{
					// Without group options, differing storage types are tolerated only when the
					// target is String. The target is RemoteParameter when copying from local and
					// LocalParameter otherwise, so Integer to String passes while String to
					// Integer warns.
					if (LocalParameter.parameterInstance.StorageType != RemoteParameter.parameterInstance.StorageType)
					{
						if ((FromLocal && RemoteParameter.parameterInstance.StorageType != StorageType.String) ||
						    (!FromLocal && LocalParameter.parameterInstance.StorageType != StorageType.String))
						{
							typeMismatch = true;
						}
					}
				}
            }

            WarnDatatype = typeMismatch;
            GroupErrorDatatype = groupChangeImpossible;
            return !groupChangeImpossible;
        }

        /// <summary>
        /// Clears the parameters, categories and warning and sets the direction back to local; the
        /// group options are not touched.
        /// </summary>
        public void Reset()
        {
            FromLocal = true;
            LocalParameter = null;
            RemoteParameter = null;
            WarnDatatype = false;
            Clearategories();
        }

        /// <summary>
        /// Inserts a clone so the mapping never shares category objects with the list it came from.
        /// The index comes from sorting a copy that includes the clone. As long as cats is already
        /// sorted, inserting at that index keeps it sorted. An item already contained, by Contains
        /// equality, is skipped.
        /// </summary>
        public void AddCategory(SimpleItemVM cat)
        {
            if (!cats.Contains(cat))
            {
                var clone = (SimpleItemVM) cat.Clone();

                var copies = new List<SimpleItemVM>(cats) {clone};
                copies.Sort();

                var idx = copies.IndexOf(clone);
                if (idx != -1)
                {
                    cats.Insert(idx, clone);
                }
                else
                {
                    cats.Add(clone);
                }
                // CategoryNames is computed from cats, so it has to be announced by hand whenever
                // the list changes.
                NotifyPropertyChanged(nameof(CategoryNames));
            }
        }

        public void Clearategories()
        {
            cats.Clear();
            NotifyPropertyChanged(nameof(CategoryNames));
        }

        /// <summary>
        /// Both parameters must be set, since their IdentifierString is read without a null check.
        /// Source and target swap with the direction.
        /// </summary>
        public void GetParameterIds(out string source, out string target)
        {
            if (FromLocal)
            {
                source = LocalParameter.IdentifierString;
                target = RemoteParameter.IdentifierString;
            }
            else
            {
                source = RemoteParameter.IdentifierString;
                target = LocalParameter.IdentifierString;
            }
        }

        /// <summary>
        /// True when at least one category appears in both mappings; the join matches items by
        /// their default equality.
        /// </summary>
        public bool HasCategoryMatch(ParameterMapItemVM mapping)
        {
            var joined = Categories.Join(mapping.Categories,
                catThis => catThis,
                catMap => catMap,
                (catThis, catMap) => catThis);

            return joined.Any();
        }

        public void RemoveCategory(SimpleItemVM cat)
        {
            if (cats.Contains(cat))
            {
                cats.Remove(cat);
                NotifyPropertyChanged(nameof(CategoryNames));
            }
        }

        /// <summary>
        /// Copies references, not clones: the parameters and the category objects are shared with
        /// other. FromLocal comes first so the visibility flags are right before the group options
        /// are assigned.
        /// </summary>
        public void CopyFrom(ParameterMapItemVM other)
        {
            FromLocal = other.FromLocal;
            LocalParameter = other.LocalParameter;
            RemoteParameter = other.RemoteParameter;
	        SumGroupValue = other.SumGroupValue;
			CopyValueToGroupElements = other.CopyValueToGroupElements;

			// The categories are added as they come, without the sorted insertion or the
			// CategoryNames notification that AddCategory does.
			cats.Clear();
            foreach (var cat in other.Categories)
            {
                cats.Add(cat);
            }
        }

        /// <summary>
        /// Deep copy: both parameters and every category are cloned. The object initializer
        /// replaces the empty list made by the parameterless constructor, and CloneTo is then
        /// called on the clone.
        /// </summary>
        public override object Clone()
        {
            var clone = new ParameterMapItemVM
            {
                LocalParameter = (LocalParameter as SimpleItemVM)?.Clone() as CRevParameterItemVM,
                RemoteParameter = (RemoteParameter as SimpleItemVM)?.Clone() as CRevParameterItemVM,
                FromLocal = FromLocal,
                SumGroupValue = SumGroupValue,
                CopyValueToGroupElements = CopyValueToGroupElements,
                cats = new ObservableCollection<SimpleItemVM>(Categories.Select(c => (SimpleItemVM)c.Clone()).ToList())
            };
            CloneTo(clone);
            return clone;
        }

        //--- Private members ---//
        private static int count = 0;
        /// <summary>
        /// Backing list for Categories, kept sorted by AddCategory.
        /// </summary>
        private ObservableCollection<SimpleItemVM> cats;
	}
	
    /// <summary>
    /// Editor state for one mapping. It wires the parameter lists, the category list and the
    /// discipline filter to whichever ParameterMapItemVM is currently in Mapping.
    /// </summary>
    public class ParameterMappingEditVM : VMBase
    {
        /// <summary>
        /// itemDelegate receives true for edit mode and returns the item to work on. CategoryList
        /// is assigned before the filter callback is installed, because RefreshCategoryVisibilities
        /// throws without it.
        /// </summary>
        public ParameterMappingEditVM(CRevMultiSelListCollectionView<SimpleItemVM> categoryList, ParameterSelectionVM modelParams, ParameterSelectionVM schemaParams, Func<bool, ParameterMapItemVM> itemDelegate)
        {
            this.itemDelegate = itemDelegate;

            ModelParameters = modelParams;
            SchematicParameters = schemaParams;
            AcceptCommand = new RelayCommand(AcceptCommandExec, CanAcceptCommandExec);
            CancelCommand = new RelayCommand(CancelCommandExec, CanCancelCommandExec);

            ClearCatsCmd = new RelayCommand((x) => CategoryList.SetSelectedItems(new List<SimpleItemVM>(), true));
            SelectCatsCmd = new RelayCommand((x) => CategoryList.SelectAllItems(true), (x) => CategoryList != null);

            ModelParameters.ParameterListVm.ItemStateChanged += ModelParamSelected;
            SchematicParameters.ParameterListVm.ItemStateChanged += SchemaParamSelected;

            CategoryList = categoryList;
            CategoryList.SelectionChanged += PartTypeChanged;

            CategoryFilter = CRevFilterListVM.disciplineFilterList();
            CategoryFilter.actionChangedFilter = RefreshCategoryVisibilities;
            CategoryList.Filter = CategoryVisibility;
            Mapping = new ParameterMapItemVM();
        }

        public MapItemEditMode Mode
        {
            get { return PropertyValue(() => Mode); }
            set { SetPropertyValue(() => Mode, value); }
        }

        public bool IsEdit => Mode == MapItemEditMode.Edit;
        
        public bool IsOpen
        {
            get { return PropertyValue(() => IsOpen); }
            set
            {
                if (value != IsOpen)
                {
                    SetPropertyValue(() => IsOpen, value);
                }
            }
        }

        public bool ShowError
        {
            get { return PropertyValue(() => ShowError); }
            set { SetPropertyValue(() => ShowError, value); }
        }

        public string ErrorTxt
        {
            get { return PropertyValue(() => ErrorTxt); }
            set { SetPropertyValue(() => ErrorTxt, value); }
        }

        public bool KeepOpen
        {
            get { return PropertyValue(() => KeepOpen); }
            set { SetPropertyValue(() => KeepOpen, value); }
        }

        /// <summary>
        /// Called with the accept/cancel decision. A false result is treated as a duplicate
        /// category and target combination and keeps the editor open.
        /// </summary>
        public Func<bool, bool> CommitFunc { get; set; }

        public ParameterMapItemVM Mapping
        {
            get { return PropertyValue(() => Mapping); }
            set { SetPropertyValue(() => Mapping, value); }
        }

        public CRevMultiSelListCollectionView<SimpleItemVM> CategoryList
        {
            get { return PropertyValue(() => CategoryList); }
            private set { SetPropertyValue(() => CategoryList, value); }
        }

        [RestorableProperty(IsNested = true)]
        public CRevFilterListVM CategoryFilter
        {
            get { return PropertyValue(() => CategoryFilter); }
            set { SetPropertyValue(() => CategoryFilter, value); }
        }

        [RestorableProperty(IsNested = true)]
        public ParameterSelectionVM ModelParameters
        {
            get { return PropertyValue(() => ModelParameters); }
            private set { SetPropertyValue(() => ModelParameters, value); }
        }

        [RestorableProperty(IsNested = true)]
        public ParameterSelectionVM SchematicParameters
        {
            get { return PropertyValue(() => SchematicParameters); }
            private set { SetPropertyValue(() => SchematicParameters, value); }
        }

        public RelayCommand AcceptCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand ClearCatsCmd { get; private set; }
        public RelayCommand SelectCatsCmd { get; private set; }
        public bool Accepted
        {
            get { return PropertyValue(() => Accepted); }
            set { SetPropertyValue(() => Accepted, value); }
        }

        /// <summary>
        /// Returns without opening when the delegate yields no item. The backup clone taken here is
        /// what Cancel restores.
        /// </summary>
        public void Open(MapItemEditMode mode)
        {
            Mode = mode;
            var mapping = itemDelegate?.Invoke(mode == MapItemEditMode.Edit);
            if (mapping == null)
            {
                return;
            }

            SetCategoryFiltersByItem(mapping);
            backupItem = (ParameterMapItemVM) mapping.Clone();
            Mapping = mapping;
            // A mask of zero hides every category in CategoryVisibility, so the filter list is
            // refreshed when no discipline mask has been received yet.
            if (disciplineMask == 0)
            {
                CategoryFilter.refresh();
            }

	        // Only new and copied items follow the direction change: a plain New item takes the
	        // last direction the user chose, while NewCopy keeps the direction of its own item.
	        if (!IsEdit)
	        {
		        Mapping.DirectionChanged += NewMappingDirectionChanged;
		        Mapping.FromLocal = Mode == MapItemEditMode.New ? lastFromLocal : Mapping.FromLocal;
	        }

			// Preselects the item's categories in the list. RefreshContent then runs once IsOpen
			// is true, because UpdateMappingCategories returns while the editor is closed.
			CategoryList.SetSelectedItems(mapping.Categories, false);

            Accepted = false;
            IsOpen = true;
            RefreshContent();
        }

        /// <summary>
        /// Replaces the edited item and the backup with fresh empty instances and clears the text
        /// filters of all three lists.
        /// </summary>
        public void Reset()
        {
            Mapping = ParameterMapItemVM.Empty;
            backupItem = ParameterMapItemVM.Empty;
            Mode = MapItemEditMode.New;
            Accepted = false;
            CategoryList.FilterCondition = string.Empty;
            ModelParameters.ParameterListVm.FilterCondition = string.Empty;
            SchematicParameters.ParameterListVm.FilterCondition = string.Empty;
        }

	    private void NewMappingDirectionChanged(object sender, EventArgs eventArgs)
	    {
		    if (sender is ParameterMapItemVM map)
		    {
			    lastFromLocal = map.FromLocal;
		    }
	    }

	    /// <summary>
	    /// Requires a compatible mapping, both parameters and at least one category. Because the
	    /// compatibility check runs on every query, it also refreshes the item's warning and error
	    /// flags.
	    /// </summary>
	    private bool CanAcceptCommandExec(object obj)
        {
            if (!(Mapping?.CheckParameterCompatibility() ?? false))
            {
                return false;
            }
            if (Mapping?.LocalParameter != null && Mapping?.RemoteParameter != null)
            {
                return Mapping.Categories?.Count > 0;
            }
            return false;
        }

        private void AcceptCommandExec(object obj)
        {
            OnCommitted(true);
        }

        private bool CanCancelCommandExec(object obj)
        {
            return true;
        } 

        private void CancelCommandExec(object obj)
        {
            OnCommitted(false);
        }

        /// <summary>
        /// The direction handler is detached before CommitFunc runs, matching the subscription made
        /// in Open for non-edit modes.
        /// </summary>
        private void OnCommitted(bool accepted)
        {
            if (!IsEdit)
            {
                Mapping.DirectionChanged -= NewMappingDirectionChanged;
            }
            var ok = CommitFunc?.Invoke(accepted) ?? false;
            if (ok)
            {
                Accepted = accepted;
                var stayOpen = accepted && !IsEdit && KeepOpen; // Editing items don't really allow to stay open, so don't let those "stay open" even if preference option is checked.
                if (!accepted)
                {
                    // Mapping is set to null before the item is rolled back from the backup, so
                    // the item is no longer the editor's current mapping while it is restored.
                    var item = Mapping;
                    Mapping = null;
                    item.CopyFrom(backupItem);
                }
                else if (stayOpen)
                {
                    // Reopening takes a fresh item from the delegate and leaves IsOpen true.
                    Open(MapItemEditMode.NewCopy);
                    return;
                }
                IsOpen = false;
            }
            else
            {
                ErrorTxt = CRevString.localStr(34158, "Selected category & target combination already exists.");
                // The flag is raised and lowered immediately, so it ends false and the next
                // failure can raise it again.
                ShowError = true;
                ShowError = false;
            }
        }

	    /// <summary>
	    /// Keeps a single local parameter. Any other active parameter already on the mapping is
	    /// deactivated and removed. Then the sender is taken if it is now active, or removed if it
	    /// was the current one and has just been deactivated.
	    /// </summary>
	    private void ModelParamSelected(object sender, EventArgs e)
        {
            var param = (CRevParameterItemVM) sender;
            if (Mapping.LocalParameter?.IsActive ?? false)
            {
                if (!Mapping.LocalParameter.Equals(param))
                {
                    Mapping.LocalParameter.IsActive = false;
                    Mapping.LocalParameter = null;
                }
            }
            if (param.IsActive)
            {
                Mapping.LocalParameter = param;
            }
            else if (param.Equals(Mapping.LocalParameter))
            {
                Mapping.LocalParameter = null;
            }
        }

        /// <summary>
        /// The previous remote parameter is always deactivated first, and the sender becomes the
        /// new one only if it is active.
        /// </summary>
        private void SchemaParamSelected(object sender, EventArgs e)
        {
            if (Mapping.RemoteParameter != null)
            {
                Mapping.RemoteParameter.IsActive = false;
            }
            var param = (CRevParameterItemVM) sender;
            Mapping.RemoteParameter = param.IsActive ? param : null;
        }

        private void PartTypeChanged(object sender, EventArgs e)
        {
            UpdateMappingCategories();
        }

        private void RefreshContent()
        {
            if (!IsOpen)
            {
                return;
            }
            UpdateMappingCategories();
        }

        /// <summary>
        /// Mirrors the category list's current selection into Mapping.Categories while the editor
        /// is open.
        /// </summary>
        private void UpdateMappingCategories()
        {
	        using (new MTraceFunc("UpdateMappingCategories")) {
		        if (Mapping == null)
		        {
			        return;
		        }
		        if (!IsOpen)
		        {
			        return;
		        }

		        var cats = CategoryList.SelectedItems;

		        // The shortcut applies only once the model parameter list has items. SequenceEqual
		        // compares in order, so the same categories in a different order still cause a
		        // rebuild.
		        if (ModelParameters.ParameterListVm.Items.Count > 0)
		        {
			        if (Mapping.Categories.SequenceEqual(cats))
			        {
				        return;
			        }
		        }

		        // The list is cleared and rebuilt from the current selection; AddCategory skips
		        // duplicates.
		        if (Mapping?.Categories != null)
		        {
			        Mapping.Clearategories();
		        }
		        foreach (var cat in cats)
		        {
			        Mapping.AddCategory(cat);
		        }
	        }
        }

        /// <summary>
        /// Called by the discipline filter with the combined mask; refreshing the view makes it run
        /// CategoryVisibility again for every item.
        /// </summary>
        private void RefreshCategoryVisibilities(long disciplineMask)
        {
            if (CategoryList == null)
            {
                throw new InvalidOperationException("CategoryList not initialized");
            }
            this.disciplineMask = disciplineMask;
            CategoryList.Refresh();
        }

        /// <summary>
        /// An Id that is a defined BuiltInCategory stands for that category alone. Any other Id is
        /// read as a partClassId and expanded to its allowed categories. The item is visible when
        /// any of these belongs to the selected disciplines, and with a mask of 0 nothing is
        /// visible.
        /// </summary>
        private bool CategoryVisibility(object item)
        {
            if (!(item is SimpleItemVM simpleCategory))
            {
                return false;
            }

            var categories = new List<BuiltInCategory>();
            if (Enum.IsDefined(typeof(BuiltInCategory), (BuiltInCategory) (int) simpleCategory.Id))
            {
                categories.Add((BuiltInCategory) (int) simpleCategory.Id);
            }
            else
            {
                categories.AddRange(CRevCategory.allowedCategoriesByPartClass((partClassId) (int) simpleCategory.Id));
            }

            if (!categories.Any())
            {
                return false;
            }

            foreach (var category in categories)
            {
                if ((disciplineMask != 0) && CRevCategory.belongsToDiscipline((int) disciplineMask, category))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Turns on, in the discipline filter, every discipline that the item's categories belong
        /// to, so that they stay visible when the item is opened. Every Id is read here as a
        /// partClassId, and categories with a discipline mask of 0 are skipped.
        /// </summary>
        private void SetCategoryFiltersByItem(ParameterMapItemVM item)
        {
            foreach (var cat in item.Categories)
            {
                var categories = CRevCategory.allowedCategoriesByPartClass((partClassId) (int) cat.Id);
                foreach (var category in categories)
                {
                    var disciplineMask = CRevCategory.disciplineMaskByCategory(category);
                    if (disciplineMask != 0)
                    {
                        CategoryFilter.setFilterItemStates(disciplineMask, true);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same commit path as Accept without opening the editor, so CommitFunc decides
        /// whether the mapping is stored. RefreshContent does nothing unless the editor is open.
        /// </summary>
        public void ImportMap(ParameterMapItemVM mapping)
        {
            Mapping = mapping;
            OnCommitted(true);
            RefreshContent();
        }

        /// <summary>
        /// Snapshot taken when the item is opened; its values are copied back into the edited item
        /// on cancel.
        /// </summary>
        private ParameterMapItemVM backupItem;
        private Func<bool, ParameterMapItemVM> itemDelegate;
        /// <summary>
        /// Combined discipline mask last received from the filter; 0 hides every category.
        /// </summary>
        private long disciplineMask = 0;
	    /// <summary>
	    /// Direction of the last new mapping, applied to the next one opened in New mode.
	    /// </summary>
	    private bool lastFromLocal = true;
    }
}
