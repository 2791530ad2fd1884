/*
 * Loads the Revit views of one view type as editable rows for a WPF data grid. It tracks copies
 * and deletions that are still pending, and it builds the grid's columns from column metadata and
 * property attributes. InitDatas must run first. It fills the rows from StaticData.ViewTemplates,
 * links dependent views to their primary rows through Parent, and hooks up per-row callbacks. It
 * builds the columns from a loaded view, or from a temporary view made inside a transaction that
 * is rolled back. The ShowViewModels getter recomputes visibility, child counts and restored
 * selection, so Add, Delete and UpdateShowData start it by raising a property change. Edits on one
 * row are mirrored onto its primary or dependents by the UpdateChild methods.
 */
using BelviLix.Plugins.Features1.UI.Models;
using BelviLix.Plugins.Features1.UI.ViewModels;
using BelviLix.Plugins.Features1.UI.Views.Behavior;
using NorroVan.Models;
using NorroVan.Models.ViewManager;
using NorroVan.Utils;
using NorroVan.Views.Converter;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Binding = System.Windows.Data.Binding;

namespace NorroVan.ViewModels.ViewManager
{
    /// <summary>
    /// Rows live in the private viewModels collection. Callers read them through ShowViewModels,
    /// whose getter changes row state every time it is read.
    /// </summary>
    public class DataGridBaseVm : NotifyPropertyChanged
    {
        private bool isRefresh;
        /// <summary>
        /// Filled once by InitMenu from the constructor. DuplicateCommand reads it to fill a
        /// button's context menu.
        /// </summary>
        private List<MenuInfo> menuInfos;
        /// <summary>
        /// Fixed at construction. Through IsDuplicateDependentEnable it decides whether the "as
        /// dependent" menu command can execute.
        /// </summary>
        private bool  m_isDuplicateDependentEnable = false;

        public DataGridBaseVm(Document doc, bool bDuplicateDependentEnable)
        {
            Doc = doc;
            m_isDuplicateDependentEnable = bDuplicateDependentEnable;
            // Lets a single edit elsewhere be applied to all selected rows. The handler is
            // registered once for each instance.
            Func<Action<ViewManagerBaseModel>, bool> action = (updateCustorm) => MultipleRowUpdate(updateCustorm);
            MessageHandle.Register(MessageEnum.MultipleRowUpdate, action);
            // Must run in the constructor, because MenuInfos has no setter and DuplicateCommand
            // reads it.
            InitMenu();
        }

        /// <summary>
        /// Runs the update on each selected row only when more than one row is selected. With zero
        /// or one selected row nothing is changed. The method returns true in every case. Both the
        /// count and the loop read ShowViewModels, so the getter's side effects run twice.
        /// </summary>
        private bool MultipleRowUpdate(Action<ViewManagerBaseModel> updateCustorm)
        {
            if (ShowViewModels.Where(t => t.IsSelected).Count() > 1)
            {
                foreach (var model in ShowViewModels)
                {
                    if (model.IsSelected && updateCustorm != null)
                    {
                        updateCustorm(model);
                    }
                }
            }

            return true;
        }

        public Document Doc { get; set; }
        
        public static int count = 0;   

        /// <summary>
        /// param[0] must be a ViewDuplicateOption. Fewer than two elements returns false and
        /// changes nothing. The menu commands always pass (option, row), so the row only satisfies
        /// this check: the copying acts on every selected row, not on the row passed in. Each copy
        /// is inserted directly below its source.
        /// </summary>
        public bool Add(params object[] param)
        {
            if (param.Length < 2)
            {
                return false;
            }

            // The selection is snapshotted with ToList so that copies inserted during the loop are
            // not visited and copied again.
            var collection = ShowViewModels.Where(t => t.IsSelected).ToList();
            for (int i = 0; i < collection.Count; i++)
            {
                var itemData = collection[i];
                // Holds the source's current name. It is handed to DuplicateTo below, and its Data
                // is overwritten with the generated name only later, in the branch for the chosen
                // option.
                var oldItemName = new SimpleItemData<string>(itemData.Name.Data);
                // Selection is cleared only while the copy is taken, and the source is selected
                // again right after.
                itemData.IsSelected = false;
                var duplicateItemData = itemData.DuplicateTo<ViewManagerBaseModel>();
                itemData.IsSelected = true;

                duplicateItemData.Name = itemData.Name.DuplicateTo(oldItemName) as SimpleItemData<string>;
                duplicateItemData.IsNew = true;
                duplicateItemData.IsEdited = true;
                duplicateItemData.IsDeleted = false;
                duplicateItemData.DuplicateOption = (ViewDuplicateOption)param[0];


                // A dependent view cannot have dependents of its own. So when the source is
                // already a dependent (by its option, or because its Revit view has a primary
                // view), the new dependent is attached to the source's parent instead.
                if (duplicateItemData.DuplicateOption == ViewDuplicateOption.AsDependent)
                {
                    var attachedSource = itemData;
                    if (itemData.DuplicateOption == ViewDuplicateOption.AsDependent ||
                        (itemData.CView != null && itemData.CView.GetPrimaryViewId() != ElementId.InvalidElementId))
                    {
                        attachedSource = itemData.Parent;
                    }

                    // The row the copy hangs from is relabelled as a primary. The copy's label
                    // names that primary.
                    attachedSource.Dependency = NorroVanRes.ViewManagerDuplicatePrimayKey;
                    duplicateItemData.Dependency = NorroVanRes.ViewManagerDuplcateDependentOn + " " + attachedSource.Name.Data;
                    duplicateItemData.Parent = attachedSource;
                    // Example: for primary "Level 1" this gives "Level 1 - " plus the
                    // dependent-key text plus " 1", or " 2" if " 1" is already used by some row.
                    oldItemName.Data = GetViewNameWithIndex(attachedSource.Name.Data + " - " + NorroVanRes.ViewManagerDuplicateAsDependentKey);

                }
                else
                {
                    // Independent copy: the source name, a space, the duplicate-key text and the
                    // lowest free index. The copy has no parent.
                    var name = GetViewNameWithIndex(oldItemName.Data + " " + NorroVanRes.ViewManagerDuplicateKey);
                    oldItemName.Data = name;
                    duplicateItemData.Parent = null;
                    duplicateItemData.Dependency = NorroVanRes.ViewManagerDuplicateIndependentKey;
                }

                // The copy has no Revit view yet. Its fresh GUID Id keeps it apart from the
                // source, because parent and child rows are matched by Id.
                duplicateItemData.CView = null;
                duplicateItemData.Id = Guid.NewGuid().ToString();
                // Each copy goes right after its own source, even when several rows are copied in
                // one call. Reading ShowViewModels here runs the getter again.
                int index = ShowViewModels.IndexOf(itemData);
                ShowViewModels.Insert(index + 1, duplicateItemData);
                OnPropertyChanged("ShowViewModels");
            }

            return true;
        }

        /// <summary>
        /// Tries name + " 1", " 2" and so on up to " 998", and returns the first that no row uses.
        /// For example, "A Copy" with "A Copy 1" taken gives "A Copy 2". If all 998 are taken, the
        /// bare name comes back. Every row counts, including hidden and deleted ones.
        /// </summary>
        public string GetViewNameWithIndex(string name)
        {
            // ToDictionary throws ArgumentException if two rows share a name, so row names must be
            // distinct when this runs.
            Dictionary<string, ViewManagerBaseModel> dict = ShowViewModels.ToDictionary(t => t.Name.Data);
            for (int i = 1; i < 999; i++)
            {
                string nameIndex = name + " " + i;
                if (!dict.ContainsKey(nameIndex))
                {
                    return nameIndex;
                }
            }

            return name;
        }

        /// <summary>
        /// Toggles the deletion mark, so the same click deletes and restores. A parameter that is
        /// not a row leaves everything as it was and returns true. False is returned only when a
        /// deleted dependent would be restored while its primary is still deleted.
        /// </summary>
        public bool Delete(object param)
        {
            if (param is ViewManagerBaseModel item)
            {
                // A new row has no Revit view, so instead of staying listed with a deletion mark
                // it is hidden.
                if (item.IsNew)
                {
                    item.IsVisible = false;
                }

                if (item.Parent != null &&
                    item.Parent.IsDeleted == true &&
                    item.IsDeleted == true)
                {
                    return false;
                }

                // The clicked row's new state becomes the state for every selected visible row in
                // the loop below.
                item.IsDeleted = !item.IsDeleted;
                // Records the selected visible ids before the loop hides some rows. The next
                // ShowViewModels read selects these ids again and then empties the list.
                selectedItems = viewModels.Where(t => t.IsSelected && t.IsVisible).Select(t => t.Id).ToList();
                // Iterates the private collection so that the ShowViewModels getter does not run
                // in the middle of the changes.
                foreach (var model in viewModels)
                {
                    if (model.IsSelected && model.IsVisible)
                    {
                        model.IsDeleted = item.IsDeleted;
                        if (model.IsNew)
                        {
                            model.IsVisible = false;
                        }

                        // Only a primary row passes its new state on to its dependents. A
                        // dependent changes alone.
                        if (model.Parent == null)
                        {
                            var dependents = viewModels.Where(t => t.Parent?.Id == model.Id);
                            if (dependents != null && dependents.Count() != 0)
                            {
                                foreach (var dependent in dependents)
                                {
                                    // New dependents that are already deleted stay deleted and
                                    // hidden, even when their primary is restored.
                                    if (dependent.IsNew && dependent.IsDeleted)
                                    {
                                        continue;
                                    }

                                    dependent.IsDeleted = item.IsDeleted;
                                    if (dependent.IsNew)
                                    {
                                        dependent.IsVisible = false;
                                    }
                                }
                            }
                        }

                        // The handler registered in InitDatas (UpdateChildDependency) uses this
                        // message to refresh the dependency labels around this row.
                        MessageHandle.Invoke(MessageEnum.UpdateDependency, model.Name);
                    }
                }

                // Sent for the clicked row as well, because it need not be among the selected
                // rows.
                MessageHandle.Invoke(MessageEnum.UpdateDependency, item.Name);
                OnPropertyChanged("ShowViewModels");
            }

            return true;
        }

        /// <summary>
        /// Appends rows built elsewhere and gives each one the name-uniqueness check. A null list
        /// is a no-op. The Add goes into the same collection the getter returns, and no change
        /// notification is raised here.
        /// </summary>
        public bool AddCreateDatas<T>(List<T> datas) where T: ViewManagerBaseModel
        {
            datas?.ForEach(t =>
            {
                var itemData = t as ViewManagerBaseModel;
                itemData.Name.IsUniqueCheck = new Predicate<string>(IsUniqueName);
                ShowViewModels.Add(itemData);
            });

            return true;
        }

        /// <summary>
        /// primaryCheck true sets the filter for primary rows (no Parent). False sets the filter
        /// for dependent rows. The filters take effect on the next ShowViewModels read.
        /// </summary>
        public bool UpdateShowData(bool primaryCheck, bool isShow)
        {
            if (primaryCheck)
            {
                m_ShowPrimary = isShow;
            }
            else
            {
                m_ShowDependent = isShow;
            }

            // canUpdate is false only while the ShowViewModels getter is sending UpdateCheckbox. A
            // call that arrives during that message stores the flag without raising another change
            // for the grid.
            if (canUpdate)
            {
                OnPropertyChanged("ShowViewModels");
            }

            return true;
        }

        public bool IsRefresh
        {
            get
            {
                return isRefresh;
            }
            set
            {
                isRefresh = value;
                OnPropertyChanged("IsRefresh");
            }
        }

        /// <summary>
        /// Expects an object[] of (Button, row). It fills the button's context menu from MenuInfos
        /// only when the menu is still empty, then opens the menu at the button. A new command
        /// object is made on each read.
        /// </summary>
        public RelayCommand DuplicateCommand
        {
            get
            {
                return new RelayCommand(
                    param =>
                    {
                        if (param is Array)
                        {
                            object[] parameters = param as object[];
                            Button button = parameters[0] as Button;
                            ContextMenu contextMenu = button.ContextMenu;
                            var menus = this.MenuInfos;
                            // Items are built only once for each context menu, so later openings
                            // reuse them.
                            if (contextMenu.Items.Count == 0)
                            {
                                foreach (var info in menus)
                                {
                                    var menu = new MenuItem() { Header = info.Name, IsEnabled = info.IsEnabled };
                                    menu.Command = info.MenuCommand;
                                    menu.CommandParameter = parameters[1];
                                    contextMenu.Items.Add(menu);
                                }
                            }

                            contextMenu.PlacementTarget = button;
                            contextMenu.IsOpen = true;
                        }
                    }, parameters =>
                    {
                        // CanExecute disables the button for a row marked deleted when it gets a
                        // two-element array. Any other parameter leaves it enabled.
                        if (parameters is Array)
                        {
                            object[] param = parameters as object[];
                            if (param.Length == 2)
                            {
                                ViewManagerBaseModel model = param[1] as ViewManagerBaseModel;
                                if (model != null)
                                {
                                    return !model.IsDeleted;
                                }
                            }
                        }

                        return true;
                    });
            }
        }

        /// <summary>
        /// Delete's return value is dropped, so a refused restore gives no feedback here.
        /// </summary>
        public RelayCommand DeleteCommand
        {
            get
            {
                return new RelayCommand(
                    param =>
                    {
                        Delete(param);
                    });
            }
        }

        public List<MenuInfo> MenuInfos { get { return menuInfos; } }
        /// <summary>
        /// Builds three entries, each calling Add with its option and the menu parameter, which
        /// gives Add its two arguments. IsEnabled is true on all three, so the commands' CanExecute
        /// does the gating. Only the third entry depends on the constructor flag.
        /// </summary>
        private void InitMenu()
        {
            menuInfos = new List<MenuInfo>();
            menuInfos.Add(new MenuInfo { Name = NorroVanRes.UI_Duplicate, IsEnabled = true, MenuCommand = new RelayCommand(param => this.Add(ViewDuplicateOption.Duplicate, param), param => this.IsDuplicateEnable)});
            menuInfos.Add(new MenuInfo { Name = NorroVanRes.UI_DuplicateWithDetailing, IsEnabled = true, MenuCommand = new RelayCommand(param => this.Add(ViewDuplicateOption.WithDetailing, param), param => this.IsDuplicateDetailingEnable)});
            menuInfos.Add(new MenuInfo { Name = NorroVanRes.UI_DuplicateAsDependent, IsEnabled = true, MenuCommand = new RelayCommand(param => this.Add(ViewDuplicateOption.AsDependent, param), param => this.IsDuplicateDependentEnable)});
        }

        public bool IsDuplicateEnable { get { return true; } }
        public bool IsDuplicateDetailingEnable { get { return true; } }
        public bool IsDuplicateDependentEnable { get { return m_isDuplicateDependentEnable; } }

        /// <summary>
        /// Visibility filters applied by the ShowViewModels getter and set through UpdateShowData.
        /// </summary>
        private bool m_ShowPrimary = true;
        private bool m_ShowDependent = true;
        /// <summary>
        /// Ids saved by Delete. The getter consumes them on the next read.
        /// </summary>
        private List<string> selectedItems = new List<string>();

        /// <summary>
        /// Every row, including hidden rows and rows marked deleted. Visibility is a flag on each
        /// row, not membership in this collection.
        /// </summary>
        private ObservableCollection<ViewManagerBaseModel> viewModels = new ObservableCollection<ViewManagerBaseModel>();
        public ObservableCollection<ViewManagerBaseModel> ShowViewModels
        {
            // Each read reports to listeners whether any visible row is new or deleted. It then
            // recomputes IsVisible and ChildrenCount and restores any saved selection. It returns
            // the full collection.
            get
            {
                var changeState = viewModels.Any(t => (t.IsNew || t.IsDeleted) && t.IsVisible);
                canUpdate = false;
                // canUpdate is lowered around this message so that UpdateShowData, if reached from
                // it, does not raise another change.
                MessageHandle.Invoke(MessageEnum.UpdateCheckbox, true, changeState);
                canUpdate = true;
                foreach (var item in viewModels)
                {
                    // Rows that are both new and deleted are skipped. They keep the hidden state
                    // set by Delete, and their child count is not refreshed.
                    if ((item.IsNew && item.IsDeleted) == false)
                    {
                        if (m_ShowPrimary && item.Parent == null)
                        {
                            item.IsVisible = true;
                        }
                        else if (m_ShowDependent && item.Parent != null)
                        {
                            item.IsVisible = true;
                        }
                        else
                        {
                            // A row hidden by the filters is also deselected, so hidden rows are
                            // left out of the multi-row actions. Example: with the dependent
                            // filter off, every row with a Parent becomes hidden and unselected.
                            item.IsVisible = false;
                            item.IsSelected = false;
                        }

                        // Counts dependents by Parent Id and leaves out those that are new and
                        // deleted.
                        item.ChildrenCount = viewModels.Count(t => item.Id == t.Parent?.Id && ((t.IsNew && t.IsDeleted) == false));
                    }
                }

                if (selectedItems.Count > 0)
                {
                    foreach (var item in viewModels)
                    {
                        // Every row is set by membership in the saved ids, so rows that were not
                        // saved end up deselected.
                        item.IsSelected = selectedItems.FirstOrDefault( t => t == item.Id) != null;
                    }

                    selectedItems.Clear();
                }

                return viewModels;
            }
            set
            {
                // Replaces the whole collection. Rows added this way get no IsUniqueCheck or
                // callbacks unless the caller sets them.
                viewModels = value;
                OnPropertyChanged("ShowViewModels");
            }
        }

        /// <summary>
        /// The columns the grid shows: the add-button column, the visible data columns and the
        /// delete-button column.
        /// </summary>
        public ObservableCollection<DataGridColumn> Columns { get; set; }
        /// <summary>
        /// Every data column built, hidden ones included. UpdateColumns takes columns from here to
        /// show them again.
        /// </summary>
        public List<DataGridColumn> AllColumns { get; set; }
        /// <summary>
        /// Filtered to this view type in InitDatas. InitColumns then replaces it with only the
        /// entries that produced a column, each entry's Name set to its header.
        /// </summary>
        public List<ViewManagerConlumnInfo> ColumnInfos { get; set; }

        private List<SimpleItemData<View>> viewTemplates;
        private List<SimpleItemData<ViewFamilyType>> viewFamilys;
        /// <summary>
        /// InitDatas fills the backing field directly, so no change is raised at that time.
        /// </summary>
        public List<SimpleItemData<View>> ViewTemplates
        {
            get
            {
                return viewTemplates;
            }
            set
            {
                viewTemplates = value;
                OnPropertyChanged("ViewTemplates");
            }
        }

        public List<SimpleItemData<ViewFamilyType>> ViewFamilys
        {
            get
            {
                return viewFamilys;
            }
            set
            {
                viewFamilys = value;
                OnPropertyChanged("ViewFamilys");
            }
        }
        private ViewType m_ViewType;
        private bool canUpdate = true;
        /// <summary>
        /// Must run before the grid is used. It registers the dependency handler, loads column
        /// metadata, template and view-type lists and rows, links dependents to primaries, and
        /// builds the columns. Any exception ends the work silently and leaves whatever was filled
        /// so far.
        /// </summary>
        public void InitDatas(ViewType viewType, ViewFamily viewFamily)
        {
            Action<SimpleItemData> action = UpdateChildDependency;
            MessageHandle.Register(MessageEnum.UpdateDependency, action);
            try
            {
                m_ViewType = viewType;
                // A null AllColumnInfos leaves ColumnInfos null. The loop below then throws, and
                // the outer catch ends initialization.
                ColumnInfos = StaticData.AllColumnInfos?.Where(t => t.ViewType == (int)viewType).ToList();
                for (int i = 0; i < ColumnInfos.Count; i++)
                {
                    // Indexes are 1-based. UpdateColumns orders editable columns by them.
                    ColumnInfos[i].Index = i + 1;
                }

                var viewTypes = new List<SimpleItemData<View>>();
                var floorAndCeilingTempItems = new List<SimpleItemData<View>>();
                var anotherTempItems = new List<SimpleItemData<View>>();
                // Template list order: entries without a view first, then templates of this view
                // type, then templates of other view types. Entries holding non-template views are
                // left out of this list.
                foreach (var item in StaticData.ViewTemplates)
                {
                    if (item.Data == null)
                    {
                        floorAndCeilingTempItems.Add(item);
                    }
                    else if (item.Data.IsTemplate)
                    {
                        if ( item.Data.ViewType == viewType)
                        {
                            viewTypes.Add(item);
                        }
                        else
                        {
                            anotherTempItems.Add(item);
                        }
                    }
                }

                viewTemplates = new List<SimpleItemData<View>>();
                viewTemplates.AddRange(floorAndCeilingTempItems);
                viewTemplates.AddRange(viewTypes);
                viewTemplates.AddRange(anotherTempItems);
                // View family types of the requested family, plus entries that carry no type.
                viewFamilys = StaticData.ViewTypes.Where(t => t.Data == null || t.Data.ViewFamily == viewFamily).ToList();
                foreach (var view in StaticData.ViewTemplates)
                {
                    // The same source list also holds non-template views. Each such view of the
                    // requested type becomes one row.
                    if (view.Data == null || view.Data.IsTemplate == true || view.Data.ViewType != viewType)
                    {
                        continue;
                    }

                    var viewMode = GetDataFromElement(view.Data);
                    // The callbacks are set before SaveDefaultValue, and the row is added only
                    // after its defaults are captured.
                    viewMode.RegisterUpdateStatus();
                    viewMode.UpdateChildParameters = UpdateChildParameters;
                    viewMode.UpdateChildViewTemplate = UpdateChildViewTemplate;
                    viewMode.SaveDefaultValue();
                    viewModels.Add(viewMode);
                }

                // A second pass, so that a dependent can find its primary even when the primary
                // comes later in the list.
                foreach (var fpm in viewModels)
                {
                    
                    fpm.DuplicateOption = ViewDuplicateOption.Duplicate;
                    if (fpm.CView?.GetPrimaryViewId() != ElementId.InvalidElementId)
                    {
                        // The primary is matched by the Revit ElementId of the primary view. If
                        // that view is not among the rows, the row stays a plain Duplicate with no
                        // Parent.
                        var parent = viewModels.FirstOrDefault(t => t.CView.Id == fpm.CView.GetPrimaryViewId());
                        if (parent != null)
                        {
                            fpm.Parent = parent;
                            fpm.DuplicateOption = ViewDuplicateOption.AsDependent;
                        }
                    }

                    fpm.Name.IsUniqueCheck = new Predicate<string>(IsUniqueName);
                }

                // Columns are built from the first primary row's view. If every row has a parent,
                // InitColumns gets null and builds no columns.
                if (viewModels.Count > 0 )
                {
                    InitColumns(viewModels.FirstOrDefault(t => t.Parent == null)?.CView);
                }
                else
                {
                    // With no rows there is no view to read parameter names from. A temporary view
                    // is created and the transaction is rolled back, so the document stays
                    // unchanged. A failure here is ignored and leaves the grid without columns.
                    using (var transaction = new Transaction(Doc, "Create Temporary View"))
                    {
                        try
                        {
                            transaction.Start();
                            var defaultView = CreateDefaultView(viewFamilys.FirstOrDefault()?.Data);
                            InitColumns(defaultView);
                            transaction.RollBack();
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Raising the change makes the grid read ShowViewModels again, which reruns the getter's
        /// recomputation.
        /// </summary>
        public void UpdateUIDatas()
        {
            OnPropertyChanged("ShowViewModels");
        }

        /// <summary>
        /// Returns null when the view lacks the parameter. Otherwise it returns the entry whose
        /// element Id matches the parameter value, else the first entry without an element, else
        /// the first entry. An empty collection gives null.
        /// </summary>
        private SimpleItemData<T> SetElementSelectedItem<T>(ICollection<SimpleItemData<T>> elements, View view, BuiltInParameter parameter)
            where T: Element
        {

            var viewParameter = view.get_Parameter(parameter);
            if (viewParameter == null)
            {
                return null;
            }

            var result = elements.FirstOrDefault(t => t.Data?.Id == viewParameter.AsElementId())
                ?? elements.FirstOrDefault(t => t.Data == null)
                ?? elements.FirstOrDefault();
            if (result != null)
            {
                // The entry is the shared list object, not a copy, so the flag set here is seen by
                // every row that holds the same entry.
                result.IsEditable = viewParameter.IsReadOnly != true;
            }

            return result;
        }

        /// <summary>
        /// Same lookup and editability rule as SetElementSelectedItem, typed for phase filters.
        /// </summary>
        private SimpleItemData<PhaseFilter> SetPhaseFiltersSelectedItem(ICollection<SimpleItemData<PhaseFilter>> elements, View view, BuiltInParameter parameter)
        {

            var viewParameter = view.get_Parameter(parameter);
            if (viewParameter == null)
            {
                return null;
            }

            var result = elements.FirstOrDefault(t => t.Data?.Id == viewParameter.AsElementId())
                ?? elements.FirstOrDefault(t => t.Data == null)
                ?? elements.FirstOrDefault();
            if (result != null)
            {
                result.IsEditable = viewParameter.IsReadOnly != true;
            }

            return result;
        }
      
        /// <summary>
        /// Needs an open transaction on Doc. Plan families first create a level at elevation 0 for
        /// the view. A section uses a default BoundingBoxXYZ. A null type or any other family
        /// returns null.
        /// </summary>
        public View CreateDefaultView(ViewFamilyType familyType)
        {
            View view = null;
            if (familyType != null)
            {
                switch (familyType.ViewFamily)
                {
                    case ViewFamily.FloorPlan:
                    case ViewFamily.CeilingPlan:
                        var level = Level.Create(Doc, 0.0d);
                        view = ViewPlan.Create(Doc, familyType.Id, level.Id);
                        break;
                    case ViewFamily.ThreeDimensional:
                        view = View3D.CreateIsometric(Doc, familyType.Id);
                        break;
                    case ViewFamily.Section:
                        view = ViewSection.CreateSection(Doc, familyType.Id, new BoundingBoxXYZ());
                        break;
                    case ViewFamily.Drafting:
                        view = ViewDrafting.Create(Doc, familyType.Id);
                        break;
                    default:
                        break;
                }
            }

            return view;
        }

        /// <summary>
        /// Empty names are rejected. A name is a duplicate when any row, hidden or selected ones
        /// included, already uses it; a row keeping its own name is never checked. A duplicate
        /// also shows a message box.
        /// </summary>
        protected bool IsUniqueName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            var item = ShowViewModels.FirstOrDefault(t => t.Name.Data == name);
            if (item !=  null)
            {
                MessageBox.Show(NorroVanRes.DuplicateNameContext, NorroVanRes.DuplicateNameTitle);
                return false;
            }

            return true;
        }

        /// <summary>
        /// For editable column entries in Index order, each visible one is removed and then
        /// appended from AllColumns, and each hidden one is removed. Entries that are not editable
        /// are left as they are. Columns are matched by header text, which InitColumns copied into
        /// each entry's Name.
        /// </summary>
        public void UpdateColumns()
        {
            var allCanEditItems = ColumnInfos.Where(t => t.IsCanEdit).OrderBy(t => t.Index).ToList();
            Action<List<ViewManagerConlumnInfo>> action = (columnInfos) =>
            {
                foreach (ViewManagerConlumnInfo item in columnInfos)
                {
                    var column = Columns.FirstOrDefault(t => (t.Header?.ToString() ?? "") == item.Name);
                    if (item.IsVisible)
                    {
                        if (column != null)
                        {
                            Columns.Remove(column);
                        }

                        var newColumn = AllColumns.FirstOrDefault(t => (t.Header?.ToString() ?? "") == item.Name);
                        if (newColumn != null)
                        {
                            Columns.Add(newColumn);
                        }
                    }
                    else
                    {
                        if (column != null)
                        {
                            Columns.Remove(column);
                        }
                    }
                }
            };

            action(allCanEditItems);
        }

        /// <summary>
        /// Builds the add-button column, one data column for each usable column entry and the
        /// delete-button column. An entry is skipped when its property is missing, lacks
        /// ViewManagerParameterAttribute, or names a Revit parameter the default view lacks.
        /// </summary>
        private void InitColumns(View defaultView)
        {
            if (defaultView == null)
            {
                return;
            }

            ResourceDictionary resource = StaticData.MainWindow.Resources;
            var properties = typeof(ViewManagerBaseModel).GetProperties();
            Columns = new ObservableCollection<DataGridColumn>();
            AllColumns = new List<DataGridColumn>();

            var addDataGridTemplateColumn = new DataGridTemplateColumn() { Width = 24, MaxWidth = 24, MinWidth = 24 };
            addDataGridTemplateColumn.CellStyle = resource["AddButton"] as Style;
            Columns.Add(addDataGridTemplateColumn);

            var newFilterations = new List<ViewManagerConlumnInfo>();
            foreach (var columnInfo in ColumnInfos)
            {
                var property = typeof(ViewManagerBaseModel).GetProperty(columnInfo.PropertyName);
                if (property == default)
                {
                    continue;
                }

                var viewParameter = property.GetCustomAttribute<ViewManagerParameterAttribute>();
                if (viewParameter == null)
                {
                    continue;
                }

                // Each cell's IsEnabled is bound to its row's ParamValues, with the property name
                // as converter parameter, so enabling is decided per row and per property.
                Binding appendBind = new Binding("ParamValues");
                appendBind.ConverterParameter = property.Name;
                appendBind.Converter = new ValueEnableConvertr();
                Setter setter = new Setter() { Property = UIElement.IsEnabledProperty, Value = appendBind };
                var isVisible = true;
                if (columnInfo != null)
                {
                    isVisible = columnInfo.IsVisible;
                    string columnName;
                    // The header is the Revit parameter's own name read from the default view, or
                    // otherwise a resource string looked up by ParaName.
                    if (viewParameter.Parameter != BuiltInParameter.INVALID)
                    {
                        var columnParameter = defaultView.GetParameter(viewParameter.Parameter);
                        if (columnParameter == null)
                        {
                            continue;
                        }

                        columnName = columnParameter.Definition?.Name;
                    }
                    else
                    {
                        columnName = NorroVanRes.ResourceManager.GetString(viewParameter.ParaName);
                    }

                    if (viewParameter.IsCellTemplate)
                    {
                        var column = new DataGridTemplateColumn();
                        column.CanUserSort = true;
                        column.SortMemberPath = property.Name;
                        if (property.Name == "Name")
                        {
                            // The Name column is 1.5 star wide against 1 star for the others, so
                            // it gets half again the width of any other column.
                            column.Width = new DataGridLength(1.5, DataGridLengthUnitType.Star);
                            DataGridExtenders.SetCustomSorter(column, new FloorPlanComparer());
                        }
                        else
                        {
                            column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                            DataGridExtenders.SetCustomSorter(column, new SimpleItemStringOrderComparer());
                        }

                        column.IsReadOnly = viewParameter.IsReadonly;
                        column.Header = columnName;
                        // Each style or template is applied only when its key is set and present
                        // in the main window resources. Otherwise the column keeps its default.
                        if (!string.IsNullOrEmpty(viewParameter.StyleName) && resource.Contains(viewParameter.StyleName))
                        {
                            column.CellStyle = resource[viewParameter.StyleName] as Style;
                        }
                        if (!string.IsNullOrEmpty(viewParameter.CellTemplateStyleName) && resource.Contains(viewParameter.CellTemplateStyleName))
                        {
                            column.CellTemplate = resource[viewParameter.CellTemplateStyleName] as DataTemplate;
                        }
                        if (!string.IsNullOrEmpty(viewParameter.CellEditingTemplateStyleName) && resource.Contains(viewParameter.CellEditingTemplateStyleName))
                        {
                            column.CellEditingTemplate = resource[viewParameter.CellEditingTemplateStyleName] as DataTemplate;
                        } 

                        // The enabled setter is always added to template columns, on a new style
                        // derived from any style applied above.
                        column.CellStyle = AddDataGridCellSetter(column.CellStyle, setter);
                        AllColumns.Add(column);
                        if (isVisible)
                        {
                            Columns.Add(column);
                        }
                    }
                    else
                    {
                        var column = new DataGridTextColumn();
                        column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                        column.Header = columnName;
                        column.IsReadOnly = viewParameter.IsReadonly;
                        // Only the last three branches set SortMemberPath. The Dependency column
                        // relies on its custom sorter alone.
                        if (property.Name == "Dependency")
                        {
                            DataGridExtenders.SetCustomSorter(column, new DependencyComparer());
                        }
                        else if (property.PropertyType.IsSubclassOf(typeof(SimpleItemData)))
                        {
                            DataGridExtenders.SetCustomSorter(column, new SimpleItemStringOrderComparer());
                            column.SortMemberPath = property.Name;
                        }
                        else if (property.PropertyType == typeof(double))
                        {
                            DataGridExtenders.SetCustomSorter(column, new DoubleOrderComparer());
                            column.SortMemberPath = property.Name;
                        }
                        else if (property.PropertyType == typeof(string))
                        {
                            DataGridExtenders.SetCustomSorter(column, new NaturalStringOrderComparer());
                            column.SortMemberPath = property.Name;
                        }

                        string propertyName = property.Name;
                        // Payloads that are Revit elements bind to Display, and other payloads
                        // bind to Data. For example, a SimpleItemData<Level> property binds
                        // "AssociatedLevel.Display", and a SimpleItemData<string> property binds
                        // "TitleOnSheet.Data".
                        if (property.PropertyType.IsSubclassOf(typeof(SimpleItemData)))
                        {
                            var propertyType = property.PropertyType.GetGenericArguments()[0];
                            if (propertyType == typeof(Element) || propertyType.IsSubclassOf(typeof(Element)))
                            {
                                propertyName += ".Display";
                            }
                            else
                            {
                                propertyName += ".Data";
                            }

                            // Only editable wrapper columns get the enabled setter. BasedOn is
                            // then set to the shared cell style.
                            if (!column.IsReadOnly)
                            {
                                column.CellStyle = AddDataGridCellSetter(column.CellStyle, setter);
                                column.CellStyle.BasedOn = resource["DataGridCellStyle"] as Style;
                            }
                        }
                        // PropertyChanged writes each keystroke to the row at once, instead of
                        // waiting until the cell loses focus.
                        column.Binding = new Binding(propertyName) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                        if (property.PropertyType == typeof(double))
                        {
                            // Doubles are shown with no decimals. For example, 2.6 displays as
                            // "3".
                            column.Binding.StringFormat = "F0";
                        }

                        AllColumns.Add(column);
                        if (isVisible)
                        {
                            Columns.Add(column);
                        }
                    }

                    if (columnInfo != null)
                    {
                        columnInfo.Name = columnName;
                        newFilterations.Add(columnInfo);
                    }
                }
            }

            var deleteDataGridTemplateColumn = new DataGridTemplateColumn() { Width = 24, MaxWidth = 24, MinWidth = 24 };
            deleteDataGridTemplateColumn.CellStyle = resource["DeleteButton"] as Style;
            Columns.Add(deleteDataGridTemplateColumn);
            // Column entries that produced no column are dropped here, so later code sees only the
            // shown columns.
            ColumnInfos = newFilterations;
        }

        /// <summary>
        /// Never changes the passed style. It returns a new DataGridCell style, or a new style of
        /// the same target type based on the given one, with the setter added. A setter on the new
        /// style overrides BasedOn setters for the same property.
        /// </summary>
        private Style AddDataGridCellSetter(Style style, Setter setter)
        {
            if (style == null)
            {
                style = new Style(typeof(DataGridCell));
            }
            else
            {
                style = new Style(style.TargetType, style);
            }

            foreach (Setter temp in style.Setters)
            {
                if (temp.Property == setter.Property)
                {
                    style.Setters.Remove(temp);
                    break;
                }
            }

            style.Setters.Add(setter);
            return style;
        }

        /// <summary>
        /// Maps the view's built-in parameters onto a new row. Entries chosen from StaticData lists
        /// are the shared list objects.
        /// </summary>
        private ViewManagerBaseModel GetDataFromElement(View vp)
        {
            ViewManagerBaseModel result = new ViewManagerBaseModel(vp)
            {
                FloorPlanTypeSelected = SetElementSelectedItem(StaticData.ViewTypes, vp, BuiltInParameter.ELEM_TYPE_PARAM),
                ViewTemplateSelected = SetElementSelectedItem(StaticData.ViewTemplates, vp, BuiltInParameter.VIEW_TEMPLATE),
                ScopeBoxSelected = SetElementSelectedItem(StaticData.ScopeBoxs, vp, BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP),
                PhaseFilter = SetPhaseFiltersSelectedItem(StaticData.PhaseFilters, vp, BuiltInParameter.VIEW_PHASE_FILTER),
                Name = new SimpleItemData<string>(vp.Name),
                Dependency = vp.GetParameterString(BuiltInParameter.VIEW_DEPENDENCY),
                SheetNumber = vp.GetParameterString(BuiltInParameter.VIEWER_SHEET_NUMBER).Replace("---", ""),
                SheetName = vp.GetParameterString(BuiltInParameter.VIEWPORT_SHEET_NAME),
                TitleOnSheet = new SimpleItemData<string>(vp.GetParameterString(BuiltInParameter.VIEW_DESCRIPTION)),
                ViewScale = new SimpleItemData<int>(vp.GetParameterInt(BuiltInParameter.VIEW_SCALE_PULLDOWN_METRIC)),
                DetailedLevel = StaticData.DetailLevel.FirstOrDefault(t => t.Data == vp.GetParameterInt(BuiltInParameter.VIEW_DETAIL_LEVEL)),
                PartsVisibility = StaticData.PartVisibility.FirstOrDefault(t => t.Data == vp.GetParameterInt(BuiltInParameter.VIEW_PARTS_VISIBILITY)),
                Discipline = StaticData.Discipline.FirstOrDefault(t => t.Data == vp.GetParameterInt(BuiltInParameter.VIEW_DISCIPLINE)),
                PhaseSelected = StaticData.Phases.FirstOrDefault(t => t.Data.Id == vp.GetParameterElementId(BuiltInParameter.VIEW_PHASE)),
            };

            // Wraps the view's GenLevel as returned, so the row carries whatever value Revit
            // gives.
            result.AssociatedLevel = new SimpleItemData<Level>(vp.GenLevel);
            // A metric pulldown value of -1 falls back to the plain VIEW_SCALE parameter.
            if (result.ViewScale.Data == -1)
            {
                result.ViewScale = new SimpleItemData<int>(vp.GetParameterInt(BuiltInParameter.VIEW_SCALE));
            }

            return result;
        }

        /// <summary>
        /// Handler for UpdateDependency messages. Anything other than a
        /// SimpleItemData&lt;string&gt; is ignored. The row is found by comparing its Name with ==
        /// against the sent object.
        /// </summary>
        public void UpdateChildDependency(SimpleItemData data)
        {
            var simpleData = data as SimpleItemData<string>;
            if (simpleData == null)
            {
                return;
            }

            ViewManagerBaseModel model = viewModels.Where(m => m.Name == simpleData).FirstOrDefault();
            if (model == null)
            {
                return;
            }

            // Primary row: with no non-deleted dependents it is labelled independent. Otherwise it
            // is labelled primary, and each such dependent is relabelled with the dependent-on
            // text and this primary's current name. Example: deleting a primary's only dependent
            // turns the primary independent.
            if (model.Parent == null)
            {
                var dependents = viewModels.Where(item => item.Parent?.Id == model.Id && !item.IsDeleted);
                if (dependents == null || dependents.Count() == 0)
                {
                    model.Dependency = NorroVanRes.ViewManagerDuplicateIndependentKey;
                }
                else
                {
                    model.Dependency = NorroVanRes.ViewManagerDuplicatePrimayKey;
                    foreach(var dependencyItem in dependents)
                    {
                        dependencyItem.Dependency = NorroVanRes.ViewManagerDuplcateDependentOn + " " + model.Name.Data;
                    }
                 
                }
            }
            else
            {
                // Dependent row: only its parent's label is recomputed, from the parent's
                // non-deleted dependents. The dependents' own labels are left as they are.
                var parentModel = viewModels.Where(item => item.Id == model.Parent?.Id).FirstOrDefault();
                if (parentModel == null)
                {
                    return;
                }

                var dependents = viewModels.Where(item => item.Parent?.Id == parentModel.Id && !item.IsDeleted);
                if (dependents == null || dependents.Count() == 0)
                {
                    parentModel.Dependency = NorroVanRes.ViewManagerDuplicateIndependentKey;
                }
                else
                {
                    parentModel.Dependency = NorroVanRes.ViewManagerDuplicatePrimayKey;
                }
            }
        }

        /// <summary>
        /// Copies view type, scale, detail level, parts visibility, discipline, phase filter and
        /// phase. A primary copies them to each child; a dependent copies them to rows whose Id
        /// equals its parent's. Returns without change when none exist.
        /// </summary>
        public void UpdateChildParameters(ViewManagerBaseModel model)
        {
            if (model.Parent == null)
            {
                var children = viewModels.Where(item => item.Parent?.Id == model.Id);
                if (children == null || children.Count() == 0)
                {
                    return;
                }

                foreach (var child in children)
                {
                    var viewTypeItem = StaticData.ViewTypes.Where(d => d.Data?.Id == model.FloorPlanTypeSelected.Data?.Id).FirstOrDefault();
                    if (viewTypeItem != null)
                    {
                        if (child.FloorPlanTypeSelected.Data?.Id != viewTypeItem.Data?.Id)
                        {
                            // Entries are replaced by lookups in the StaticData lists, so rows
                            // share the same entry objects. When no entry matches, FirstOrDefault
                            // leaves the field null.
                            child.FloorPlanTypeSelected = viewTypeItem;
                        }
                    }

                    var scale = model.ViewScale.Data;
                    if (child.ViewScale.Data != scale)
                    {
                        // Scale is written into the child's existing wrapper instead of replacing
                        // it.
                        child.ViewScale.Data = scale;
                    }

                    var detailedLevel = model.DetailedLevel.Data;
                    if (child.DetailedLevel.Data != detailedLevel)
                    {
                        child.DetailedLevel = StaticData.DetailLevel.FirstOrDefault(t => t.Data == detailedLevel);
                    }

                    var partsVisibility = model.PartsVisibility.Data;
                    if (child.PartsVisibility.Data != partsVisibility)
                    {
                        child.PartsVisibility = StaticData.PartVisibility.FirstOrDefault(t => t.Data == partsVisibility);
                    }

                    var dicipline = model.Discipline.Data;
                    if (child.Discipline.Data != dicipline)
                    {
                        child.Discipline = StaticData.Discipline.FirstOrDefault(t => t.Data == dicipline);
                    }

                    var phaseFilter = model.PhaseFilter?.Data;
                    if (child.PhaseFilter.Data != phaseFilter)
                    {
                        child.PhaseFilter = StaticData.PhaseFilters.FirstOrDefault(t => t.Data?.Id == phaseFilter?.Id);
                    }

                    var phase = model.PhaseSelected?.Data;
                    // A null phase on the primary leaves each child's phase as it is.
                    if (child.PhaseSelected.Data != phase && phase != null)
                    {
                        child.PhaseSelected = StaticData.Phases.FirstOrDefault(t => t.Data?.Id == phase?.Id);
                    }
                }
            }
            else
            {
                // A dependent pushes its settings up to its parent, and the parent is matched by
                // Id.
                var parentViewModels = viewModels.Where(item => item.Id == model.Parent?.Id);
                if (parentViewModels == null || parentViewModels.Count() == 0)
                {
                    return;
                }

                foreach (var parentModel in parentViewModels)
                {
                    var viewTypeItem = StaticData.ViewTypes.Where(d => d.Data?.Id == model.FloorPlanTypeSelected.Data?.Id).FirstOrDefault();
                    if (viewTypeItem != null)
                    {
                        if (parentModel.FloorPlanTypeSelected.Data?.Id != viewTypeItem.Data?.Id)
                        {
                            parentModel.FloorPlanTypeSelected = viewTypeItem;
                        }
                    }

                    var scale = model.ViewScale.Data;
                    if (parentModel.ViewScale.Data != scale)
                    {
                        parentModel.ViewScale.Data = scale;
                    }

                    var detailedLevel = model.DetailedLevel.Data;
                    if (parentModel.DetailedLevel.Data != detailedLevel)
                    {
                        parentModel.DetailedLevel = StaticData.DetailLevel.FirstOrDefault(t => t.Data == detailedLevel);
                    }

                    var partsVisibility = model.PartsVisibility.Data;
                    if (parentModel.PartsVisibility.Data != partsVisibility)
                    {
                        parentModel.PartsVisibility = StaticData.PartVisibility.FirstOrDefault(t => t.Data == partsVisibility);
                    }

                    var dicipline = model.Discipline.Data;
                    if (parentModel.Discipline.Data != dicipline)
                    {
                        parentModel.Discipline = StaticData.Discipline.FirstOrDefault(t => t.Data == dicipline);
                    }

                    var phaseFilter = model.PhaseFilter.Data;
                    if (parentModel.PhaseFilter.Data != phaseFilter)
                    {
                        parentModel.PhaseFilter = StaticData.PhaseFilters.FirstOrDefault(t => t.Data?.Id == phaseFilter?.Id);
                    }

                    var phase = model.PhaseSelected.Data;
                    if (parentModel.PhaseSelected.Data != phase)
                    {
                        parentModel.PhaseSelected = StaticData.Phases.FirstOrDefault(t => t.Data.Id == phase.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the selected view template from a primary to its children, or from a dependent to
        /// its parent. If the template is not found in StaticData.ViewTemplates, nothing changes.
        /// </summary>
        public void UpdateChildViewTemplate(ViewManagerBaseModel model)
        {
            if (model.Parent == null)
            {
                var children = viewModels.Where(item => item.Parent?.Id == model.Id);
                if (children == null || children.Count() == 0)
                {
                    return;
                }

                foreach (var child in children)
                {
                    var viewTypeItem = StaticData.ViewTemplates.Where(d => d.Data?.Id == model.ViewTemplateSelected.Data?.Id).FirstOrDefault();
                    if (viewTypeItem != null)
                    {
                        if (child.ViewTemplateSelected.Data?.Id != viewTypeItem.Data?.Id)
                        {
                            child.ViewTemplateSelected = viewTypeItem;
                        }
                    }
                }
            }
            else
            {
                var parentViewModels = viewModels.Where(item => item.Id == model.Parent?.Id);
                if (parentViewModels == null || parentViewModels.Count() == 0)
                {
                    return;
                }

                foreach (var parentModel in parentViewModels)
                {
                    var viewTypeItem = StaticData.ViewTemplates.Where(d => d.Data?.Id == model.ViewTemplateSelected.Data?.Id).FirstOrDefault();
                    if (viewTypeItem != null)
                    {
                        if (parentModel.ViewTemplateSelected.Data?.Id != viewTypeItem.Data?.Id)
                        {
                            parentModel.ViewTemplateSelected = viewTypeItem;
                        }
                    }
                }
            }
        }
    }
}
