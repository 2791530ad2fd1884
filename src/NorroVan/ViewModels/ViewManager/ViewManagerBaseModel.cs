/*
 * Holds one Revit view as an editable grid row. Most columns wrap their value in a SimpleItemData
 * item, tagged with the built-in parameter it mirrors, and UpdateParameterToRevit later writes
 * those values back to the view. Most selection setters drop no-op assignments, report edit status
 * through MessageHandle, call the UpdateChildParameters hook and send a MultipleRowUpdate action
 * that copies the value onto other rows while this row is selected. ParamValues records per
 * property name whether the column may be edited: it is seeded by reflection, refined from the
 * view's read-only flags and from the chosen template. SaveDefaultValue snapshots starting values
 * for the edit checks, and DuplicateTo clones a row through JSON.
 */
using Autodesk.Revit.DB;
using BelviLix.Plugins.Features1.UI.Models;
using NorroVan.Models;
using NorroVan.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace NorroVan.ViewModels.ViewManager
{
    /// <summary>
    /// Some methods reflect over typeof(ViewManagerBaseModel) and so see only the properties it
    /// declares or inherits. DuplicateTo, UpdateViewTemplateRelatedParameter and
    /// UpdateParameterToRevit use the runtime type, so they also see properties added by a derived
    /// class.
    /// </summary>
    public class ViewManagerBaseModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Defaults come from the first entry of each StaticData list, so an empty list leaves that
        /// property null. ParamValues must exist before ReflectParams fills it. ReflectParams runs
        /// before InitDefalutData, so TitleOnSheet is seen through its getter fallback. Properties
        /// whose field is still null at that point get no ParamValues entry: Name, AssociatedLevel,
        /// and the type, template and scope box selections.
        /// </summary>
        public ViewManagerBaseModel()
        {
            propertyValues = new Dictionary<string, object>();
            viewScale = new SimpleItemData<int>(100);
            detailedLevel = StaticData.DetailLevel.FirstOrDefault();
            partsVisibility = StaticData.PartVisibility.FirstOrDefault();
            discipline = StaticData.Discipline.FirstOrDefault();
            phaseSelected = StaticData.Phases.FirstOrDefault();
            // Picks the filter flagged as default, otherwise the entry with no filter (Data null),
            // otherwise the first entry; the result is null only when the list is empty.
            phaseFilter = StaticData.PhaseFilters.FirstOrDefault(t => t.Data != null && t.Data.IsDefault) ??
                          StaticData.PhaseFilters.FirstOrDefault(t => t.Data == null) ??
                          StaticData.PhaseFilters.FirstOrDefault();
            isVisible = true;
            // A fresh GUID string identifies the row; the broadcast actions compare it so the
            // source row is not treated as one of the other rows.
            Id = Guid.NewGuid().ToString();
            ExtraInfos = new McExtendInfo();
            ParamValues = new Dictionary<string, bool>();
            ReflectParams(AddParamValue);
            InitDefalutData();
        }

        /// <summary>
        /// Rebuilds the title and scale items with UpdateAssociated callbacks that spread an edit
        /// to other rows.
        /// </summary>
        private void InitDefalutData()
        {
            titleOnSheet = new SimpleItemData<string>("")
            {
                UpdateAssociated = data => MessageHandle.Invoke(MessageEnum.MultipleRowUpdate, new Action<ViewManagerBaseModel>(model =>
                {
                    // The lambda captures the source row, so Id and IsSelected here belong to the
                    // row that was edited, not to the target model; the title spreads only while
                    // the source is selected.
                    if (model.Id != Id && IsSelected)
                        model.TitleOnSheet.Data = data?.Data;
                }))
            };
            // The scale item is recreated from the previous item's Data, so the value 100 set in
            // the constructor carries over into the item that holds the callback.
            viewScale = new SimpleItemData<int>(viewScale.Data)
            {
                UpdateAssociated = data =>
                {
                    // Runs the child-refresh hook before the edit is broadcast to other rows.
                    UpdateChildParameters?.Invoke(this);
                    MessageHandle.Invoke(
                        MessageEnum.MultipleRowUpdate, 
                        new Action<ViewManagerBaseModel>(model =>
                    {
                        // The name is passed explicitly because CallerMemberName inside this
                        // method would supply InitDefalutData, which has no ParamValues entry, so
                        // CanEdit would always return false.
                        if (CanEdit("ViewScale", model))
                            model.ViewScale.Data = data.Data;
                    }));
                }
            };
        }
        /// <summary>
        /// Runs the parameterless constructor first so all defaults and ParamValues exist, then
        /// attaches the view; no property is read from the view here.
        /// </summary>
        public ViewManagerBaseModel(View view)
            : this()
        {
            CView = view;
        }

        #region 赋值参数

        #region 名称
        /// <summary>
        /// 名称
        /// </summary>
        [ViewManagerParameter(BuiltInParameter.VIEW_NAME
            , ParaName = "Name"
            , StyleName = "ViewName"
            , IsCellTemplate = true
            , CellTemplateStyleName = "ViewNameCellEditingTemplate"
            , IsCanEdit = false
            , OrderIndex = 1)]
        public SimpleItemData<string> Name
        {
            get { return name; }
            // Name is not editable in the grid (IsCanEdit false), and its setter raises no change
            // notification.
            set { name = value; }
        }

        #endregion


        #region 相关

        /// <summary>
        /// 相关
        /// </summary>
        [ViewManagerParameter(BuiltInParameter.VIEW_DEPENDENCY, IsReadonly = true)]
        public string Dependency
        {
            get { return dependency; }
            set 
            { 
                // IsExistEdited skips this property, so a change here never marks the row as
                // edited.
                dependency = value;
                this.OnPropertyChanged();
            }
        }

        #endregion




        #region 相关标高

        /// <summary>
        /// 相关标高
        /// </summary>
        [ViewManagerParameter(BuiltInParameter.PLAN_VIEW_LEVEL, IsReadonly = true)]
        public SimpleItemData<Level> AssociatedLevel
        {
            get { return associatedLevel; }
            set
            {
                // No change notification is raised here, neither for this property nor for
                // LevelElevation, which reads it.
                this.associatedLevel = value;
            }
        }
        //标高偏移量
        [ViewManagerParameter(BuiltInParameter.INVALID, ParaName = "LevelElevation", IsReadonly = true)]
        public double LevelElevation
        {
            get 
            {
                // Revit keeps elevations in feet; multiplying by 304.8 gives millimetres, e.g. 10
                // ft becomes 3048. With no level item or no level element the result is 0.
                return AssociatedLevel?.Data?.Elevation *304.8 ?? 0; 
            }
        }


        #endregion



        #region 平面类型

        /// <summary>
        /// 平面类型
        /// </summary>
        [ViewManagerParameter(BuiltInParameter.ELEM_TYPE_PARAM
            , CellTemplateStyleName = "ViewFamily"
            , IsCellTemplate = true
            , IsCanEdit = false)]
        public SimpleItemData<ViewFamilyType> FloorPlanTypeSelected 
        {
            get { return floorPlanTypeSelected; }
            set 
            {
                // Ignores assignments that would not change the selected type: both null, both
                // wrapping no element, or both wrapping elements with the same Id. The guards also
                // stop the MultipleRowUpdate broadcast from bouncing between two selected rows,
                // since the echo arrives with the same Id.
                if (floorPlanTypeSelected == null && value == null)
                    return;
                if (floorPlanTypeSelected != null && value != null)
                {
                    if (floorPlanTypeSelected.Data == null && value.Data == null)
                        return;
                    if (floorPlanTypeSelected.Data != null && value.Data != null && floorPlanTypeSelected.Data.Id == value.Data.Id)
                        return;

                }
                // This second Id comparison covers the mixed cases. For example, going from no
                // item to an item whose Data is null compares null with null, so nothing is stored
                // or announced.
                if (this.floorPlanTypeSelected?.Data?.Id != value?.Data?.Id)
                {
                    this.floorPlanTypeSelected = value;
                    // IsChanged takes the name FloorPlanTypeSelected from CallerMemberName and
                    // compares the new item against the SaveDefaultValue snapshot.
                    MessageHandle.Invoke(MessageEnum.UpdateEditStatus, this, IsChanged());
                    this.OnPropertyChanged();
                    // FamilyAndType is computed from the selected type, so its binding is told to
                    // refresh too.
                    this.OnPropertyChanged("FamilyAndType");
                    MessageHandle.Invoke(MessageEnum.MultipleRowUpdate, new Action<ViewManagerBaseModel>(model =>
                    {
                        if (model.Id != this.id && this.IsSelected)
                            model.FloorPlanTypeSelected = value;
                    }));
                    // A new view type also switches the template to the type's default. An invalid
                    // default id selects the entry with no template. An id not found in
                    // StaticData.ViewTemplates leaves the current template as it is.
                    if (floorPlanTypeSelected?.Data != null)
                    {
                        var id = this.floorPlanTypeSelected.Data.DefaultTemplateId;
                        if (id == ElementId.InvalidElementId)
                        {
                            this.ViewTemplateSelected = StaticData.ViewTemplates.FirstOrDefault(t => t.Data == null);
                        }
                        else
                        {
                            var data = StaticData.ViewTemplates.Where(d => d.Data?.Id == id).FirstOrDefault();
                            if (data != null)
                                this.ViewTemplateSelected = data;
                        }
                        // Called after the template switch, so the hook runs once the type and its
                        // implied template are both set.
                        UpdateChildParameters?.Invoke(this);
                    }
                }
            }
        }

        #endregion

        #region 视图样板

        /// <summary>
        /// 视图样板
        /// </summary>
        [ViewManagerParameter(BuiltInParameter.VIEW_TEMPLATE
            , CellTemplateStyleName = "ViewTemplate"
            , IsCellTemplate = true)]
        public SimpleItemData<View> ViewTemplateSelected
        {
            get { return viewTemplateSelected; }
            set
            {
                // Same no-change guards as the view type: both null, both empty, or the same
                // element Id.
                if (viewTemplateSelected == null && value == null)
                    return;
                if (viewTemplateSelected != null && value != null)
                {
                    if (viewTemplateSelected.Data == null && value.Data == null)
                        return;
                    if (viewTemplateSelected.Data != null && value.Data != null && viewTemplateSelected.Data.Id == value.Data.Id)
                        return;

                }
                // The template is stored before UpdateViewTemplateRelatedParameter runs, because
                // that method reads ViewTemplateSelected.Data to decide which columns stay
                // editable and which values to copy from the template.
                this.viewTemplateSelected = value;
                MessageHandle.Invoke(MessageEnum.UpdateEditStatus, this,IsChanged());
                this.OnPropertyChanged();
                UpdateViewTemplateRelatedParameter(this);
                UpdateChildViewTemplate?.Invoke(this);
                MessageHandle.Invoke(MessageEnum.MultipleRowUpdate, new Action<ViewManagerBaseModel>(model =>
                {
                    if (model.Id != this.id && this.IsSelected)
                        model.ViewTemplateSelected = value;
                }));
            }
        }

        #endregion


        #region 范围框

        /// <summary>
        /// 范围框
        /// </summary>
        [ViewManagerParameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP
            , CellTemplateStyleName = "ScopeBox"
            , IsCellTemplate = true)]
        public SimpleItemData<Element> ScopeBoxSelected
        {
            get { return scopeBoxSelected; }
            set
            {
                // Same no-change guards as the other element selections; here the property
                // notification comes before the edit-status message.
                if (scopeBoxSelected == null && value == null)
                    return;
                if (scopeBoxSelected != null && value != null)
                {
                    if (scopeBoxSelected.Data == null && value.Data == null)
                        return;
                    if (scopeBoxSelected.Data != null && value.Data != null && scopeBoxSelected.Data.Id == value.Data.Id)
                        return;

                }
                this.scopeBoxSelected = value;
                this.OnPropertyChanged();
                MessageHandle.Invoke(MessageEnum.UpdateEditStatus, this, IsChanged());
                MessageHandle.Invoke(MessageEnum.MultipleRowUpdate, new Action<ViewManagerBaseModel>(model =>
                {
                    if (model.Id != this.id && this.IsSelected)
                        model.ScopeBoxSelected = value;
                }));
            }
        }

        #endregion



        #region 图纸上的标题

        /// <summary>
        /// 图纸上的标题
        /// </summary>
        [ViewManagerParameter(BuiltInParameter.VIEW_DESCRIPTION
            , CellTemplateStyleName = "TitleOnSheetCellTemplate"
            , IsCellTemplate = true)]
        [PropertyControl(IsCanCopy = false)]
        public SimpleItemData<string> TitleOnSheet
        {
            // When no item is stored, the getter hands out a fresh empty item that is not kept, so
            // the field stays null until the setter runs.
            get { return titleOnSheet ?? new SimpleItemData<string>(""); }
            set
            {
                // An item without a callback gets the same broadcast callback that InitDefalutData
                // installs; an item that already has one keeps it.
                if (value != null && value.UpdateAssociated == null)
                {
                    value.UpdateAssociated = data => MessageHandle.Invoke(MessageEnum.MultipleRowUpdate, new Action<ViewManagerBaseModel>(model =>
                    {
                        if (model.Id != Id && IsSelected)
                            model.TitleOnSheet.Data = data?.Data;
                    }));
                }
                titleOnSheet = value;
                this.OnPropertyChanged();
            }
        }

        #endregion


        #region 图纸名称

        /// <summary>
        /// 图纸名称
        /// </summary>
        [ViewManagerParameter(BuiltInParameter.SHEET_NAME, IsReadonly = true)]
        [JsonIgnore]
        [PropertyControl(IsCanCopy = false)]
        public string SheetName
        {
            get { return sheetName; }
            set { sheetName = value; }
        }
        /// <summary>
        /// Maps property names to whether that column can be edited for this row. CanEdit reads it;
        /// RegisterUpdateStatus and UpdateViewTemplateRelatedParameter write it.
        /// </summary>
        public Dictionary<string, bool> ParamValues
        {

            get
            {
                return paramValues;
            }
            set
            {
                paramValues = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Entries are changed in place, which raises no notification, so this announces
        /// ParamValues again for bindings to re-read it.
        /// </summary>
        public void UpdateParams()
        {
            this.OnPropertyChanged("ParamValues");
        }
        #endregion


        #region 图纸编号

        /// <summary>
        /// 图纸编号
        /// </summary>
        [ViewManagerParameter(BuiltInParameter.SHEET_NUMBER, IsReadonly = true)]
        [JsonIgnore]
        [PropertyControl(IsCanCopy = false)]
        public string SheetNumber
        {
            get { return sheetNumber; }
            set { sheetNumber = value; }
        }

        #endregion


        #region 比例

        /// <summary>
        /// 比例
        /// </summary>
        [ViewManagerParameter(BuiltInParameter.VIEW_SCALE
            , IsCellTemplate = true
            ,CellTemplateStyleName = "ViewScaleCellEditingTemplate")]
        public SimpleItemData<int> ViewScale
        {
            get { return viewScale; }
            set
            {
                // Unlike the selection setters this one has no equality guard, so every assignment
                // stores the item and raises a notification.
                viewScale = value;
                this.OnPropertyChanged();
                if (value != null && value.UpdateAssociated == null)
                {
                    value.UpdateAssociated = data => 
                    {
                        UpdateChildParameters?.Invoke(this);
                        MessageHandle.Invoke(MessageEnum.MultipleRowUpdate, new Action<ViewManagerBaseModel>(model =>
                        {
                            if (CanEdit(model: model))
                                model.ViewScale.Data = data.Data;
                        })); 
                    };
                }
            }
        }
        /// <summary>
        /// Returns false when this row is not selected. Otherwise it returns the target model's
        /// ParamValues entry for the property, or false when there is none. CallerMemberName gives
        /// the enclosing property's name even inside the broadcast lambdas, so a call from the
        /// DetailedLevel setter checks the key DetailedLevel. A model must be passed, because its
        /// ParamValues is read.
        /// </summary>
        public bool CanEdit([CallerMemberName] string propertyName = "", ViewManagerBaseModel model = null)
        {
            if (!IsSelected)
                return false;

            return model.ParamValues?.ContainsKey(propertyName) == true ? model.ParamValues[propertyName] : false;
        }



        #endregion


        #region 详细程度

        /// <summary>
        /// 详细程度
        /// </summary>
       
        [ViewManagerParameter(BuiltInParameter.VIEW_DETAIL_LEVEL
            , CellTemplateStyleName = "DetailLevel"
            , IsCellTemplate = true)]
        [JsonIgnore]
        public SimpleItemData<int> DetailedLevel
        {
            get { return detailedLevel; }
            set
            {
                // Compares the wrapped integers: a current Data of 2 and a new item with Data 2 is
                // ignored even when they are different objects. A null value against a non-null
                // current item is stored.
                if (detailedLevel == null && value == null)
                    return;
                if (detailedLevel != null && detailedLevel.Data == value?.Data)
                    return;

                detailedLevel = value;
                this.OnPropertyChanged();
                MessageHandle.Invoke(MessageEnum.UpdateEditStatus, this, IsChanged());
                UpdateChildParameters?.Invoke(this);
                MessageHandle.Invoke(MessageEnum.MultipleRowUpdate, new Action<ViewManagerBaseModel>(model =>
                {
                    // Only target rows whose own ParamValues allow this column take the value; the
                    // check on the source row's selection happens inside CanEdit.
                    if (CanEdit(model: model))
                        model.DetailedLevel = value;
                }));
            }
        }

        #endregion


        #region 零件可见性
        /// <summary>
        /// 零件可见性
        /// </summary>
        [ViewManagerParameter(BuiltInParameter.VIEW_PARTS_VISIBILITY
            , CellTemplateStyleName = "PartsVisibility"
            , IsCellTemplate = true)]
        [JsonIgnore]
        public SimpleItemData<int> PartsVisibility
        {
            get { return partsVisibility; }
            set
            {

                // The guard applies only when a current item exists; with a null current item any
                // value, including null, is stored and broadcast.
                if (partsVisibility != null)
                {
                    if (partsVisibility.Data == value?.Data)
                        return;
                }

                partsVisibility = value;
                this.OnPropertyChanged();
                MessageHandle.Invoke(MessageEnum.UpdateEditStatus, this, IsChanged());
                UpdateChildParameters?.Invoke(this);
                MessageHandle.Invoke(MessageEnum.MultipleRowUpdate, new Action<ViewManagerBaseModel>(model =>
                {
                    // The target must be another row, the source must be selected, and CanEdit
                    // must allow the column on the target.
                    if (model.Id != this.Id && this.IsSelected && CanEdit(model: model))
                        model.PartsVisibility = value;
                }));
            }
        }

        #endregion


        #region 规程

        /// <summary>
        /// 规程
        /// </summary>  
        [ViewManagerParameter(BuiltInParameter.VIEW_DISCIPLINE
            , CellTemplateStyleName = "Discipline"
            , IsCellTemplate = true)]
        [JsonIgnore]
        public SimpleItemData<int> Discipline
        {
            get { return discipline; }
            set
            {
                // Same rule as PartsVisibility: equal integers are ignored only when a current
                // item exists.
                if (discipline != null)
                {
                    if (discipline.Data == value?.Data)
                        return;
                }
                discipline = value;
                this.OnPropertyChanged();
                MessageHandle.Invoke(MessageEnum.UpdateEditStatus, this, IsChanged());
                UpdateChildParameters?.Invoke(this);
                MessageHandle.Invoke(MessageEnum.MultipleRowUpdate, new Action<ViewManagerBaseModel>(model =>
                {
                    if (model.Id != this.Id && this.IsSelected && CanEdit(model: model))
                        model.Discipline = value;
                }));
            }
        }

        #endregion
        #region 视图家族

        /// <summary>
        /// 视图家族
        /// </summary>
        [ViewManagerParameter(BuiltInParameter.ELEM_FAMILY_PARAM, IsReadonly = true)]
        public string FamilyName
        {
            get
            {
                // Derived from the selected view type; null when no type or no type element is
                // chosen.
                return FloorPlanTypeSelected?.Data?.FamilyName;
            }
        }

        #endregion

        #region 视图家族类型

        /// <summary>
        /// 视图家族类型
        /// </summary>
        [ViewManagerParameter(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM, IsReadonly = true)]
        public string FamilyAndType
        {
            get
            {
                // Joins family and type names with a colon; with no type selected both names are
                // null and the result is just ": ".
                return FloorPlanTypeSelected?.Data?.FamilyName + ": " + FloorPlanTypeSelected?.Data?.Name;
            }
        }

        #endregion


        #region 阶段

        /// <summary>
        /// 阶段
        /// </summary>     
        [ViewManagerParameter(BuiltInParameter.VIEW_PHASE
         , CellTemplateStyleName = "Phases"
         , IsCellTemplate = true)]
        public SimpleItemData<Phase> PhaseSelected
        {
            get { return phaseSelected; }
            set
            {
                if (phaseSelected == null && value == null)
                    return;
                if (phaseSelected != null && value != null)
                {
                    // Once a current item exists, a non-null item wrapping no phase is refused.
                    // The phase can be cleared only by assigning null itself.
                    if (value.Data == null)
                        return;
                    if (phaseSelected.Data == null && value.Data == null)
                        return;
                    if (phaseSelected.Data != null && value.Data != null && phaseSelected.Data.Id == value.Data.Id)
                        return;

                }
                phaseSelected = value;
                this.OnPropertyChanged();
                MessageHandle.Invoke(MessageEnum.UpdateEditStatus, this, IsChanged());
                UpdateChildParameters?.Invoke(this);
                MessageHandle.Invoke(MessageEnum.MultipleRowUpdate, new Action<ViewManagerBaseModel>(model =>
                {
                    if (model.Id != this.Id && this.IsSelected && CanEdit(model: model))
                        model.PhaseSelected = value;
                }));
            }
        }

        #endregion


        #region 阶段过滤器

        /// <summary>
        /// 阶段过滤器
        /// </summary>
        [ViewManagerParameter(BuiltInParameter.VIEW_PHASE_FILTER
        , CellTemplateStyleName = "PhaseFilters"
        , IsCellTemplate = true)]
        public SimpleItemData<PhaseFilter> PhaseFilter
        {
            get { return phaseFilter; }
            set
            {
                if (phaseFilter == null && value == null)
                    return;
                if (phaseFilter != null && value != null)
                {
                    if (phaseFilter.Data == null && value.Data == null)
                        return;
                    // Only matching element Ids are ignored; switching between an item with a
                    // filter and one without goes through.
                    if (phaseFilter.Data != null && value.Data != null)
                        if (phaseFilter.Data?.Id == value.Data?.Id)
                            return;

                }
                phaseFilter = value;
                this.OnPropertyChanged();
                MessageHandle.Invoke(MessageEnum.UpdateEditStatus, this, IsChanged());
                UpdateChildParameters?.Invoke(this);
                MessageHandle.Invoke(MessageEnum.MultipleRowUpdate, new Action<ViewManagerBaseModel>(model =>
                {
                    if (model.Id != this.Id && this.IsSelected && CanEdit(model: model))
                        model.PhaseFilter = value;
                }));
            }
        }

        #endregion
        /// <summary>
        /// Hook set from outside and called with this row after most edits. Being a field rather
        /// than a property, it is missed by DuplicateTo's property reflection and is copied there
        /// explicitly.
        /// </summary>
        public Action<ViewManagerBaseModel> UpdateChildParameters;
        /// <summary>
        /// Called after the view template changes, once this row's column editability has been
        /// recomputed.
        /// </summary>
        public Action<ViewManagerBaseModel> UpdateChildViewTemplate;
        #endregion
        /// <summary>
        /// For each non-null SimpleItemData property, routes the item's UpdateStatus callback to
        /// RefreshEditedStatus. When a view is attached, it also sets the ParamValues entry to
        /// whether the view's own parameter is writable. Only names already in ParamValues are
        /// touched, so properties the constructor skipped stay out.
        /// </summary>
        public void RegisterUpdateStatus()
        {
            Type t = typeof(ViewManagerBaseModel);
            var propertyInfos = t.GetProperties();
            foreach (var propertyInfo in propertyInfos)
            {
                // Matches only property types whose immediate base type is the non-generic
                // SimpleItemData.
                if (propertyInfo.PropertyType.BaseType == typeof(SimpleItemData))
                {
                    var data = propertyInfo.GetValue(this) as SimpleItemData;
                    if (data != null)
                    {
                        data.UpdateStatus = RefreshEditedStatus;
                        var vmAttribute = propertyInfo.GetCustomAttribute<ViewManagerParameterAttribute>();
                        if (vmAttribute != null && CView != null)
                        {
                            var para = CView.get_Parameter(vmAttribute.Parameter);
                            if (para != null && ParamValues.ContainsKey(propertyInfo.Name))
                            {
                                ParamValues[propertyInfo.Name] = !para.IsReadOnly;
                            }
                        } 
                    }
                }
            }
        }
        /// <summary>
        /// Calls func for each SimpleItemData property that currently holds an item. It passes the
        /// property's ViewManagerParameterAttribute, which may be null; properties whose item is
        /// null are skipped.
        /// </summary>
        public void ReflectParams(Action<ViewManagerParameterAttribute, System.Reflection.PropertyInfo> func)
        {
            Type t = typeof(ViewManagerBaseModel);
            var propertyInfos = t.GetProperties();
            foreach (var propertyInfo in propertyInfos)
            {
                if (propertyInfo.PropertyType.BaseType == typeof(SimpleItemData))
                {
                    var data = propertyInfo.GetValue(this) as SimpleItemData;
                    if(data!=null)
                    {            
                        var vmAttribute = propertyInfo.GetCustomAttribute<ViewManagerParameterAttribute>();
                        func?.Invoke(vmAttribute, propertyInfo);
                    }
                }
            }
        }

        #region 识别
        /// <summary>
        /// Recomputed from IsExistEdited whenever an item reports a status change through
        /// RefreshEditedStatus.
        /// </summary>
        private bool isEdited;
        /// <summary>
        /// 是否编辑过
        /// </summary>
        public bool IsEdited
        {
            get { return isEdited; }
            set 
            {
                this.isEdited = value;
                this.OnPropertyChanged();
            }
        }
        private bool isDeleted;
        /// <summary>
        /// 是否删除中
        /// </summary>
        public bool IsDeleted
        {
            get { return isDeleted; }
            set 
            { 
                isDeleted = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gates the multi-row broadcast: other rows receive a value, and CanEdit can return true,
        /// only while this flag is set on the row being edited.
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool IsSelected 
        {
            get { return isSelected; }
            set 
            {
                isSelected = value;
                this.OnPropertyChanged();
            }
        }
        private bool isNew;
        /// <summary>
        /// 是否是新增
        /// </summary>
        public bool IsNew
        {
            get { return isNew; }
            set 
            { 
                isNew = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Rows start visible, because the constructor sets this to true.
        /// </summary>
        private bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            set 
            { 
                isVisible = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// The broadcast actions compare this to leave the source row out of the rows they change.
        /// </summary>
        private string id;
        public string Id 
        { 
            get => this.id;
            set => this.id = value;
        }
        public int ChildrenCount { get; set; }
        /// <summary>
        /// DuplicateTo points each copy back at the row it was made from.
        /// </summary>
        public ViewManagerBaseModel OldDuplicateItem { get; set; }
        /// <summary>
        /// Excluded from JSON and not copied by DuplicateTo's reflection, so a duplicate starts
        /// with no parent.
        /// </summary>
        [JsonIgnore]
        public ViewManagerBaseModel Parent { get; set; }

        /// <summary>
        /// 对应的View
        /// </summary>
        public View CView { get; set; }

        /// <summary>
        /// 复制视图的Option
        /// </summary>
        public ViewDuplicateOption DuplicateOption { get; set; }

        /// <summary>
        /// 额外的数据
        /// </summary>
        private McExtendInfo extendInfos;
        public McExtendInfo ExtraInfos
        {
            get { return extendInfos; }
            set { extendInfos = value; }
        }
        /// <summary>
        /// The enable flags below only store a value and notify; this class never sets them itself.
        /// </summary>
        private bool viewScaleEnabled;
        public bool ViewScaleEnabled 
        {
            get 
            {
                return viewScaleEnabled;
            } 
            set 
            {
                viewScaleEnabled = value;
                this.OnPropertyChanged();
            }
        }

        private bool partsVisibilityEnabled;
        public bool PartsVisibilityEnabled
        {
            get
            {
                return partsVisibilityEnabled;
            }
            set
            {
                partsVisibilityEnabled = value;
                this.OnPropertyChanged();
            }
        }

        private bool detailedLevelEnabled;
        public bool DetailedLevelEnabled
        {
            get
            {
                return detailedLevelEnabled;
            }
            set
            {
                detailedLevelEnabled = value;
                this.OnPropertyChanged();
            }
        }

        private bool disciplineEnabled;
        public bool DisciplineEnabled
        {
            get
            {
                return disciplineEnabled;
            }
            set
            {
                disciplineEnabled = value;
                this.OnPropertyChanged();
            }
        }

        private bool phaseFilterEnabled;
        public bool PhaseFilterEnabled
        {
            get
            {
                return phaseFilterEnabled;
            }
            set
            {
                phaseFilterEnabled = value;
                this.OnPropertyChanged();
            }
        }
        #endregion
        /// <summary>
        /// 复制
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T DuplicateTo<T>() where T: ViewManagerBaseModel
        {
            // The JSON round trip builds the copy. Properties marked JsonIgnore, such as SheetName
            // and SheetNumber, are left out of that text, and the three integer selections among
            // them are reassigned below.
            var jsonStr = JsonHelper.ObjectToJson(this);
            var model = JsonHelper.JsonToObject<T>(jsonStr);
            // Uses the runtime type, so properties declared by a derived class are copied as well.
            Type t = GetType();
            var propertyinfos = t.GetProperties();
            foreach (var propertyInfo in propertyinfos)
            {
                if (propertyInfo.CanWrite && propertyInfo.CanRead)
                {
                    // Revit elements, such as CView, are not rebuilt from text; the copy gets the
                    // same element reference.
                    if (propertyInfo.PropertyType.IsSubclassOf(typeof(Element)))
                    {
                        propertyInfo.SetValue(model, propertyInfo.GetValue(this));
                    }
                    // Items wrapping an element, or wrapping nothing, are shared with the source
                    // instead of using the JSON copies. Items holding numbers or strings keep
                    // their JSON copies.
                    if (propertyInfo.PropertyType.IsSubclassOf(typeof(SimpleItemData)))
                    {
                        var data = propertyInfo.GetValue(this);
                        if(data!=null)
                        {
                            var dataType = data.GetType().GetProperty("Data");
                            if(dataType!=null)
                            {
                                var value = dataType.GetValue(data);
                                // The subclass test and the equality test together cover the
                                // Element type itself and every type derived from it.
                                if(value ==null || value.GetType().IsSubclassOf(typeof(Element)) || value.GetType()== typeof(Element))
                                    propertyInfo.SetValue(model, propertyInfo.GetValue(this));
                            }
                        }
                    }
                    // Delegate-typed properties are shared by reference, as delegates are not
                    // rebuilt from JSON.
                    if (propertyInfo.PropertyType.IsSubclassOf(typeof(Delegate)))
                    {
                        propertyInfo.SetValue(model, propertyInfo.GetValue(this));
                    }
                }
            }
            // Deselecting the copy before the assignments below means their setters' broadcasts
            // find IsSelected false and change no other row.
            model.OldDuplicateItem = this;
            model.IsSelected = false;
            // These are JsonIgnore and so missing after the round trip; the copy now shares the
            // source's item objects.
            model.PartsVisibility = PartsVisibility;
            model.DetailedLevel = DetailedLevel;
            model.Discipline = Discipline;
            model.UpdateChildParameters = UpdateChildParameters;
            model.UpdateChildViewTemplate = UpdateChildViewTemplate;
            return model;
        }
        /// <summary>
        /// Recomputes which columns model's view template leaves editable and copies
        /// template-controlled values into the model. It expects model.ViewTemplateSelected to be
        /// non-null and ParamValues to contain the keys ViewScale, DetailedLevel, PartsVisibility,
        /// Discipline and PhaseFilter.
        /// </summary>
        public void UpdateViewTemplateRelatedParameter(ViewManagerBaseModel model)
        {
            var viewTempalte = model.ViewTemplateSelected.Data;
            // With no template selected, every column becomes editable again.
            if (viewTempalte == null)
            {
                foreach (var item in model.ParamValues.ToList())
                {
                    model.ParamValues[item.Key] = true;
                }
                model.UpdateParams();
                return;
            }
            // Parameters the template leaves uncontrolled stay editable, and those it controls are
            // locked. A property whose parameter is in neither list keeps its current entry.
            var lockedParams = viewTempalte.GetNonControlledTemplateParameterIds();
            var templateParams = viewTempalte.GetTemplateParameterIds();
            foreach (var item in model.GetType().GetProperties())
            {
                var vmAttribute = item.GetCustomAttribute<ViewManagerParameterAttribute>();
                // Properties mapped to INVALID, such as LevelElevation, have no Revit parameter
                // and are skipped.
                if (vmAttribute != null && vmAttribute.Parameter != BuiltInParameter.INVALID)
                {
                    var param = viewTempalte.get_Parameter(vmAttribute.Parameter);
                    // Checked first, so a parameter the template leaves uncontrolled is marked
                    // editable and skips the locking test below.
                    if (lockedParams.FirstOrDefault(t => t == param?.Id) != null)
                    {
                        // Indexer assignment adds the key when it is missing, so a property the
                        // constructor skipped can gain an entry here.
                        model.ParamValues[item.Name] = true;
                        continue;
                    }
                    if (templateParams.FirstOrDefault(t => t == param?.Id) != null)
                    {
                        model.ParamValues[item.Name] = false;
                    }
                }
            }
            
            // For each locked column the template's value replaces the row's. Integer columns are
            // matched to the StaticData entry with the same number, e.g. a template detail level
            // of 2 selects the entry whose Data is 2, or null when none matches.
            if (!(model.ParamValues["ViewScale"]))
            {
                var scale = viewTempalte.GetParameterInt(BuiltInParameter.VIEW_SCALE);
                // The scale is written into the existing item rather than replacing it, so the
                // item keeps its callback.
                model.ViewScale.Data = scale;
            }
            if (!(model.ParamValues["DetailedLevel"]))
            {
                var detailedLevel = viewTempalte.GetParameterInt(BuiltInParameter.VIEW_DETAIL_LEVEL);
                model.DetailedLevel = StaticData.DetailLevel.FirstOrDefault(t => t.Data == detailedLevel);
            }
            if (!(model.ParamValues["PartsVisibility"]))
            {
                var partsVisibility = viewTempalte.GetParameterInt(BuiltInParameter.VIEW_PARTS_VISIBILITY);
                model.PartsVisibility = StaticData.PartVisibility.FirstOrDefault(t => t.Data == partsVisibility);
            }
            if (!(model.ParamValues["Discipline"]))
            {
                var dicipline = viewTempalte.GetParameterInt(BuiltInParameter.VIEW_DISCIPLINE);
                model.Discipline = StaticData.Discipline.FirstOrDefault(t => t.Data == dicipline);
            }
            if (!(model.ParamValues["PhaseFilter"]))
            {
                var phaseFilter = viewTempalte.GetParameterElement<PhaseFilter>(BuiltInParameter.VIEW_PHASE_FILTER);
                // The template's phase filter is matched to a StaticData entry by element Id.
                model.PhaseFilter = StaticData.PhaseFilters.FirstOrDefault(t => t.Data?.Id == phaseFilter?.Id);
            }
            // Announced once, after all entries and copied values are in place.
            model.UpdateParams();
        }
        /// <summary>
        /// 更新参数到Revit
        /// </summary>
        public void UpdateParameterToRevit()
        {
            // Does nothing when no view is attached or the view is no longer valid. Parameter.Set
            // changes the Revit document, so this must run inside an open transaction.
            if (CView == null || !CView.IsValidObject)
                return;

            var properties = GetType().GetProperties();
            foreach (var item in properties)
            {
                // Each property is written in its own try block, so one failing parameter does not
                // stop the rest.
                try
                { 
                    // Only properties tagged with McParameterAttribute are written, and they are
                    // looked up on the runtime type; ViewManagerParameterAttribute alone does not
                    // cause a write.
                    var propertyAttribute = item.GetCustomAttribute<McParameterAttribute>();
                    if (propertyAttribute != null)
                    {
                        var value = item.GetValue(this);
                        var para = CView.GetParameter(propertyAttribute.Parameter);
                        if (para == null)
                            continue;

                            // An item with no data type clears the parameter to the invalid
                            // element id; otherwise its payload goes through SetParameter.
                            if (value is SimpleItemData)
                        {
                            var source = value as SimpleItemData;
                            if (source.GetDataType() == null)
                            {
                                para.Set(ElementId.InvalidElementId);
                            }
                            else
                            {
                                SetParameter(para, source.GetData());
                            }
                        }
                        else
                        {
                            SetParameter(para, value);
                        }
                    }
                }
                catch (Exception)
                {
                    
                }
            }
        }

        /// <summary>
        /// Writes value according to the parameter's storage type. It silently does nothing for a
        /// null or read-only parameter, and exceptions from the cast or Set are swallowed.
        /// </summary>
        private void SetParameter(Autodesk.Revit.DB.Parameter parameter, object value)
        {
            if (parameter == null || parameter.IsReadOnly)
                return;
            try
            {
                if (parameter.StorageType == StorageType.Double)
                {
                    string valueStr = value?.ToString() ?? "";
                    // The value's text must look like a decimal number, e.g. "-12.5", before the
                    // cast. Text such as "abc" fails the test, and since the later branches check
                    // other storage types, nothing is written.
                    if (Regex.IsMatch(valueStr, @"^[+-]?\d*[.]?\d*$"))
                    {
                        parameter.Set((double)value);
                        return;
                    }
                }
                if (parameter.StorageType == StorageType.Integer)
                {
                    string valueStr = value?.ToString() ?? "";
                    // Integers must be an optional sign followed by digits, e.g. "-3" passes and
                    // "3.5" does not.
                    if (Regex.IsMatch(valueStr, @"^[+-]?\d*$"))
                    {
                        parameter.Set((int)value);
                        return;
                    }
                }
                if (parameter.StorageType == StorageType.String)
                {
                    parameter.Set(value?.ToString() ?? "");
                }
                else if (parameter.StorageType == StorageType.ElementId)
                {
                    // ElementId parameters accept an Element, written as its Id, or an ElementId;
                    // any other value is ignored.
                    if (value is Element element)
                        parameter.Set(element.Id);
                    else if (value is ElementId elementId)
                        parameter.Set(elementId);
                }

            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Snapshot of each readable property's starting value, filled by SaveDefaultValue.
        /// IsChanged and IsExistEdited read it, and while it is empty neither of them reports a
        /// change.
        /// </summary>
        Dictionary<string, object> propertyValues;

        /// <summary>
        /// 保存默认值
        /// </summary>
        public void SaveDefaultValue()
        {
            // Dictionary.Add throws on a duplicate key, so this can run only once per row. Item
            // objects are stored by reference, so later edits inside the same item are not seen by
            // a reference comparison with the snapshot.
            Type t = typeof(ViewManagerBaseModel);
            var propertyinfos = t.GetProperties();
            foreach (var item in propertyinfos)
            {
                if (item.CanRead)
                    propertyValues.Add(item.Name, item.GetValue(this));
            }
        }


        /// <summary>
        /// Compares the property's current value with its snapshot by reference, so assigning a
        /// different item object counts as a change. Returns false when the property is unknown or
        /// was never snapshotted.
        /// </summary>
        bool IsChanged([CallerMemberName] string propertyName = "")
        {
            var propertyInfo = GetType().GetProperty(propertyName);

            if (propertyInfo == null)
                return false;

            if (propertyValues.ContainsKey(propertyName))
            {

                var value = propertyInfo.GetValue(this);
                return value != propertyValues[propertyName];
            }
            return false;
        }
        
        /// <summary>
        /// 检查是否编辑过,返回Edited状态
        /// </summary>
        /// <returns></returns>
        public bool IsExistEdited()
        {
            // Scans the tagged properties that have a snapshot, except Dependency, and returns
            // true at the first difference it finds.
            Type t = typeof(ViewManagerBaseModel);
            var propertyinfos = t.GetProperties();
            foreach (var propertyInfo in propertyinfos)
            {
                if(propertyInfo.Name == "Dependency")
                    continue;
                var vmAttribute = propertyInfo.GetCustomAttribute<ViewManagerParameterAttribute>();
                if (vmAttribute!=null && propertyValues.ContainsKey(propertyInfo.Name))
                {
                    
                    var nowValue = propertyInfo.GetValue(this);
                    var oldValue = propertyValues[propertyInfo.Name];
                    if (nowValue == null && oldValue == null)
                        continue;
                    // A value that is present on one side only counts as an edit.
                    if (nowValue == null || oldValue == null)
                    {
                        return true;
                    }
                    if (propertyInfo.PropertyType.IsGenericType)
                    {
                        var generic = propertyInfo.PropertyType.GenericTypeArguments.FirstOrDefault();
                        // For item properties, a different object is already an edit. For the same
                        // object, items wrapping non-element data report their own IsChanged flag,
                        // which covers edits made inside the same item.
                        if (nowValue != oldValue)
                            return true;
                        if (propertyInfo.PropertyType.IsSubclassOf(typeof(SimpleItemData)) && !generic.IsSubclassOf(typeof(Element)))
                        {
                            var isChanged = (bool)propertyInfo.PropertyType.GetProperty("IsChanged").GetValue(nowValue);
                            if (isChanged)
                                return true;
                                
                        }
                    }
                    else
                    {
                        // Other types, such as string and double, are compared with their typed
                        // Equals method; a type that has none is treated as unchanged.
                        var method = propertyInfo.PropertyType.GetMethod("Equals", new[] { propertyInfo.PropertyType });
                        if (method != null)
                        {
                            var isEqual = (bool)method.Invoke(nowValue, new object[] { oldValue });
                            if (!isEqual)
                                return true;
                        }
                    }
                    
                }
            }
            
            return false;
        }

        /// <summary>
        /// Every tagged property starts editable; untagged ones get no entry.
        /// </summary>
        private void AddParamValue(ViewManagerParameterAttribute attribute, System.Reflection.PropertyInfo propertyInfo)
        {
            if (attribute != null)
                ParamValues.Add(propertyInfo.Name, true);
        }

        /// <summary>
        /// The flag passed in is ignored; the whole row is rescanned so IsEdited reflects every
        /// tagged property.
        /// </summary>
        private void RefreshEditedStatus(bool result)
        {
            IsEdited = IsExistEdited();
        }

        /// <summary>
        /// Backing fields; most selection setters compare the incoming item against these before
        /// storing and notifying.
        /// </summary>
        SimpleItemData<string> titleOnSheet;
        SimpleItemData<int> viewScale;
        SimpleItemData<Element> scopeBoxSelected;
        SimpleItemData<Level> associatedLevel;
        SimpleItemData<ViewFamilyType> floorPlanTypeSelected;
        SimpleItemData<View> viewTemplateSelected;
        SimpleItemData<int> detailedLevel;
        SimpleItemData<int> partsVisibility;
        SimpleItemData<int> discipline;
        SimpleItemData<Phase> phaseSelected;
        SimpleItemData<PhaseFilter> phaseFilter;
        Dictionary<string, bool> paramValues;
        SimpleItemData<string> name;
        string sheetName;
        string sheetNumber;
        string dependency;

    }
}
