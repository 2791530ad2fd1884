/*
 * Lists the rooms or spaces of the chosen Revit link instance in a DataGrid whose columns are
 * built at runtime, and lets the user check which ones to copy. Setting SelectedItem first runs
 * UpdateAllEnclosedRegionStatus on the link's document, which sets the option flags, then
 * InitColumns, which reads IsShowAddParamBtn to pick between an Area column and optional
 * per-parameter columns. DatasTable builds a new DataTable from the filtered Datas on every read,
 * and its ColumnChanged handler writes check, number and name edits back into the SpaceModel
 * stored in each row. The add-parameter dialog marks parameter columns visible and ordered, and
 * UpdateColumns then moves them from AllColumns into the shown Columns.
 */
using Autodesk.Revit.DB;
using BelviLix.Plugins.Features1.UI.Common;
using BelviLix.Plugins.Features1.UI.Models;
using BelviLix.Plugins.Features1.UI.ViewModels;
using BelviLix.Plugins.Features1.UI.Views.Behavior;
using NorroVan.Models;
using NorroVan.Models.ViewManager;
using NorroVan.ViewModels.ViewManager;
using NorroVan.Views.ViewManager;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using BelviLix.Plugins.Features1.UI.Views;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Binding = System.Windows.Data.Binding;

namespace NorroVan.ViewModels
{
    public class SelectedSpacesLinkInstanceVm<T> : SelectedLinkInstanceVm<T> where T : BaseData
    {
        /// <summary>
        /// Rooms are listed by default; IFC-based links switch this to false in
        /// UpdateAllEnclosedRegionStatus.
        /// </summary>
        private bool isRoom = true;
        private bool isSpace;
        private bool isSpaceTypeEnable = true;
        private bool isShowAddParamBtn = true;
        private bool isAllEnclosedRegion;
        private bool isAllEnclosedRegionEnable = true;
        private bool isUseNamingInfo = true;
        private bool isUseNamingInfoEnable = true;
        /// <summary>
        /// Cache of the last filtered list; refreshed on every read of Datas, and read directly by
        /// DatasTable, InitColumns and UpdateMultiCheck.
        /// </summary>
        private List<SpaceModel> datas = new List<SpaceModel>();
        IList m_selectedItems = new ArrayList();

        /// <summary>
        /// Optional veto used by CopyCommand; returning false keeps the dialog open.
        /// </summary>
        public Predicate<SelectedSpacesLinkInstanceVm<T>> PreCheckRepeat;
        private ObservableCollection<DataGridColumn> columns;

        /// <summary>
        /// Holds the table built by the last DatasTable read, so IsChecked writes into the rows the
        /// grid currently shows.
        /// </summary>
        private DataTable datasTable;
        public bool IsRoom
        {
            get { return isRoom; }
            set
            {
                isRoom = value;
                OnPropertyChanged("IsRoom");
                // Reading Datas re-filters by the new IsRoom value before the grid is told to
                // rebuild its table.
                datas = Datas;
                OnPropertyChanged("DatasTable");
            }
        }
         
        public bool IsSpaceTypeEnable
        {
            get { return isSpaceTypeEnable; }
            set
            {
                isSpaceTypeEnable = value;
                OnPropertyChanged("IsSpaceTypeEnable");
            }
        }

        public bool IsShowAddParamBtn
        {
            get { return isShowAddParamBtn; }
            set
            {
                isShowAddParamBtn = value;
                OnPropertyChanged("IsShowAddParamBtn");
            }
        }

        public bool IsSpace
        {
            get { return isSpace; }
            set
            {
                isSpace = value;
                OnPropertyChanged("IsSpace");
            }
        }

        /// <summary>
        /// 目前文档是ifc模型时，不能实现"*模型和链接的..."要求，关闭相关功能
        /// </summary>
        /// <param name="doc"></param>
        public void UpdateAllEnclosedRegionStatus(Document doc)
        {
            // The link is treated as IFC-based only when its path ends in ".ifc.rvt", compared
            // case-insensitively. A null document falls through to the else branch.
            if (doc != null && doc.PathName.ToLower().EndsWith(".ifc.rvt"))
            {
                IsAllEnclosedRegion = false;
                IsAllEnclosedRegionEnable = false;
                IsUseNamingInfoEnable = false;

                IsRoom = false;  // 由于ifc模型中的房间不支持读取None类型参数，必须读取空间；
                IsSpaceTypeEnable = false;  // 禁用指定类型选项按钮，默认继承空间类型
                IsSpace = true;  // 设置空间可选，实际此时无效果，因为目前时空间类型继承，无"*还有空间?"标准文字描述

                IsUseNamingInfo = true;  // 保证settings.IsUseNamingInfo = true;，表示从dataItem取数据，实际dataItem数据来源就是的Space.
                IsShowAddParamBtn = true; //参数过滤器添加参数按钮
            }
            else
            {
                // For ordinary links the options are re-enabled, but IsRoom, IsSpace and the
                // checkbox values keep their current settings. Hiding the parameter button also
                // makes InitColumns show the Area column and skip parameter columns.
                IsAllEnclosedRegionEnable = true;
                IsUseNamingInfoEnable = true;
                IsSpaceTypeEnable = true;
                IsShowAddParamBtn = false;
            }

        }

        public LinkDataItems<T> SelectedItem
        {
            get
            {
                // The first read selects the first link item through the setter, so flag updates
                // and column building also happen on that read.
                if (selectedItem == null)
                {
                    SelectedItem = LinkDataItems.FirstOrDefault();
                }
                return selectedItem;
            }
            set
            {
                selectedItem = value;
                var doc = selectedItem.RevitLinkInstance?.GetLinkDocument();
                // This must run before InitColumns, because InitColumns reads IsShowAddParamBtn,
                // which is set here.
                UpdateAllEnclosedRegionStatus(doc);


                OnPropertyChanged("SelectedItem");
                InitColumns();
                OnPropertyChanged("DatasTable");
            }
        }

        public ObservableCollection<DataGridColumn> Columns
        {
            get
            {
                return columns;
            }

            set
            {
                columns = value;
                OnPropertyChanged("Columns");
            }
        }

        public List<ViewManagerConlumnInfo> ColumnInfos { get; set; }
        public List<DataGridColumn> AllColumns { get; set; }
        /// <summary>
        /// Builds a new table on every read: fixed columns, one string column per ColumnInfos
        /// entry, and a hidden SpaceModel column that carries each row's model for write-back.
        /// ColumnInfos must not be null here; InitColumns ensures that.
        /// </summary>
        public DataTable DatasTable
        {
            get
            {
                DataTable table = new DataTable();
                table.Columns.Add("IsChecked", typeof(bool));
                table.Columns.Add("Number", typeof(string));
                table.Columns.Add("Name", typeof(string));
                table.Columns.Add("Level", typeof(string));
                table.Columns.Add("Area", typeof(double));
                foreach (ViewManagerConlumnInfo item in this.ColumnInfos)
                {
                    // Parameter columns are keyed by a GUID Id, not the parameter name, so a
                    // parameter called "Name" or "Level" cannot clash with the fixed columns.
                    table.Columns.Add(item.Id, typeof(string));
                }
                table.Columns.Add("SpaceModel", typeof(SpaceModel));

                foreach (var item in this.datas)
                {
                    DataRow row = table.NewRow();
                    row["IsChecked"] = item.IsChecked;
                    row["Number"] = item.Number;
                    row["Name"] = item.Name;
                    row["Level"] = item.SelectedLevel?.Name;
                    row["Area"] = item.Area;
                    foreach (ViewManagerConlumnInfo columnInfo in this.ColumnInfos)
                    {
                        // Every parameter column exists in the table, but only visible ones are
                        // filled; hidden ones stay empty.
                        if (columnInfo.IsVisible)
                        {
                            string t = columnInfo.Name;
                            Parameter p = item.Element.LookupParameter(t);
                            if (p != null)
                            {
                                var strValue = p.AsValueString();
                                // Formatted values are preferred, for example a length with units.
                                // When no formatted text exists, the raw string value is used.
                                if (string.IsNullOrEmpty(strValue))
                                {
                                    row[columnInfo.Id] = p.AsString();
                                }
                                else
                                {
                                    row[columnInfo.Id] = strValue;
                                }
                            }
                        }
                    }
                    row["SpaceModel"] = item;

                    table.Rows.Add(row);
                }
                // Each new table gets its own handler, so edits in whichever table the grid is
                // bound to reach the models.
                table.ColumnChanged += DataTable_ColumnChanged;
                datasTable = table;
                return datasTable;
            }
            set
            {
                datasTable = value;
                OnPropertyChanged("DatasTable");
            }
        }

        /// <summary>
        /// Only the IsChecked, Number and Name columns are copied back to the SpaceModel. Level,
        /// Area and parameter columns are display-only. Rows without a SpaceModel are ignored.
        /// </summary>
        private void DataTable_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (e.Row == null)
            {
                return;
            }
            var model = e.Row["SpaceModel"] as SpaceModel;

            if (model == null)
            {
                return;
            }

            if (e.Column.ColumnName == "IsChecked")
            {
                model.IsChecked = (bool)e.ProposedValue;
                return;
            }
            if (e.Column.ColumnName == "Number")
            {
                model.Number = e.ProposedValue as string;
                return;
            }
            if (e.Column.ColumnName == "Name")
            {
                model.Name = e.ProposedValue as string;
                return;
            }
        }
        /// <summary>
        /// Depth-first search through merged dictionaries. Returns the first dictionary holding the
        /// key, or null when none does. InitColumns indexes the result directly, so both check
        /// templates must exist somewhere under the main window's resources.
        /// </summary>
        private ResourceDictionary FindResourceDictionary(ResourceDictionary dictionary, string resourceKey)
        {
            if (dictionary.Contains(resourceKey))
            {
                return dictionary;
            }
            foreach (ResourceDictionary dic in dictionary.MergedDictionaries)
            {
                ResourceDictionary dic1 = FindResourceDictionary(dic, resourceKey);
                if (dic1 != null)
                {
                    return dic1;
                }
            }
            return null;
        }

        /// <summary>
        /// Binds by path to the DataTable column of the same name, which the grid resolves through
        /// each DataRowView.
        /// </summary>
        private DataGridTextColumn CreateTextColumn(string columnName)
        {
            DataGridTextColumn column = new DataGridTextColumn();
            column.Binding = new Binding(columnName);
            column.CanUserSort = false;
            column.CanUserResize = false;
            column.IsReadOnly = true;
            return column;
        }

        /// <summary>
        /// AllColumns holds every column that can be shown, and Columns holds those currently
        /// shown. Parameter columns go only into AllColumns, so they stay hidden until
        /// UpdateColumns moves them across.
        /// </summary>
        private void InitColumns()
        {
            this.AllColumns = new List<DataGridColumn>();
            this.Columns = new ObservableCollection<DataGridColumn>();
            ResourceDictionary dictionary = LinkInstanceStaticData.MainWindow.Resources;

            DataGridTemplateColumn checkColumn = new DataGridTemplateColumn();
            checkColumn.Width = new DataGridLength(30);
            checkColumn.MaxWidth = 30;
            checkColumn.MinWidth = 30;
            checkColumn.Header = "Check";
            checkColumn.CanUserSort = false;
            checkColumn.IsReadOnly = false;

            ResourceDictionary headerResource = FindResourceDictionary(dictionary, "DataGrid_Header_Check");
            checkColumn.HeaderTemplate = headerResource["DataGrid_Header_Check"] as DataTemplate;

            ResourceDictionary cellResource = FindResourceDictionary(dictionary, "DataGrid_Cell_Check");
            checkColumn.CellTemplate = cellResource["DataGrid_Cell_Check"] as DataTemplate;
            this.Columns.Add(checkColumn);
            this.AllColumns.Add(checkColumn);
            DataGridTextColumn numberColumn = CreateTextColumn("Number");
            numberColumn.Header = NorroVanRes.UI_InheritSpaces_Number;
            numberColumn.MinWidth = 60;
            numberColumn.Width = 60;
            numberColumn.CanUserResize = true;
            this.Columns.Add(numberColumn);
            this.AllColumns.Add(numberColumn);
            DataGridTextColumn nameColumn =  CreateTextColumn("Name");
            nameColumn.Header = NorroVanRes.UI_InheritSpaces_Name;
            nameColumn.MinWidth = 150;
            nameColumn.Width = 200;
            nameColumn.CanUserResize = true;
            this.Columns.Add(nameColumn);
            this.AllColumns.Add(nameColumn);
            DataGridTextColumn levelColumn =  CreateTextColumn("Level");
            levelColumn.Header = NorroVanRes.UI_InheritSpaces_Level;
            levelColumn.MinWidth = 50;
            levelColumn.Width = 50;
            levelColumn.CanUserResize = true;
            this.Columns.Add(levelColumn);
            this.AllColumns.Add(levelColumn);
            // Area is shown only when the parameter button is hidden, which is the non-IFC case.
            if (!IsShowAddParamBtn)
            {
                    DataGridTextColumn areaColumn = CreateTextColumn("Area");
                areaColumn.Header = NorroVanRes.UI_InheritSpaces_Area;
                areaColumn.CanUserResize = true;
                this.Columns.Add(areaColumn);
                this.AllColumns.Add(areaColumn);

            }

            // With no rows, or with parameter columns disabled, ColumnInfos is emptied, reusing
            // the list when present, so DatasTable adds no parameter columns. Reading Datas here
            // also refreshes the datas field that the code below uses.
            if (Datas.Count == 0)
            {
                if (ColumnInfos != null)
                {
                    ColumnInfos.Clear();
                }
                else
                {
                    ColumnInfos = new List<ViewManagerConlumnInfo>();
                }
                return;
            }
            if (isShowAddParamBtn == false)
            {
                if (ColumnInfos != null)
                {
                    ColumnInfos.Clear();
                }
                else
                {
                    ColumnInfos = new List<ViewManagerConlumnInfo>();
                }
                return;
            }
            List<ViewManagerConlumnInfo> tempColumnInfos = new List<ViewManagerConlumnInfo>();
            List<string> existParamName = new List<string>(); ;

            // Parameters are taken from the first element only; datas is non-empty here because of
            // the check above.
            var firstSpaceModel = datas.First();
            if (firstSpaceModel != null)
            {
                foreach (Parameter item in firstSpaceModel.Element.Parameters)
                {
                    var paramName = item.Definition?.Name;
                    // Duplicate parameter names are skipped. If two parameters are both named
                    // "Comments", only one column results.
                    if (paramName != null && !existParamName.Contains(paramName))
                    {
                        existParamName.Add(paramName);
                        var columnInfo = new ViewManagerConlumnInfo();
                        columnInfo.Id = Guid.NewGuid().ToString();
                        columnInfo.Name = paramName;
                        columnInfo.IsCanEdit = true;
                        tempColumnInfos.Add(columnInfo);
                    }
                }
            }


            // Columns are offered in alphabetical order of parameter name.
            ColumnInfos = tempColumnInfos.OrderBy(x => x.Name).ToList();
            foreach (ViewManagerConlumnInfo columnInfo in ColumnInfos)
            {
                DataGridTextColumn col = new DataGridTextColumn();
                col.Header = columnInfo.Name;
                col.Binding = new Binding(columnInfo.Id);
                col.IsReadOnly = true;
                this.AllColumns.Add(col);
            }
        }

        /// <summary>
        /// Only editable (parameter) entries are touched, in ascending Index. A visible entry's
        /// column is removed and re-added from AllColumns, so it moves to the end. With Indexes 999
        /// and 1000, the two columns follow the fixed ones in that order. Hidden entries are
        /// removed. Columns are matched by header text equal to the entry's Name.
        /// </summary>
        public void UpdateColumns(List<ViewManagerConlumnInfo> listColumnInfos)
        {
            var modifyListColumnInfos = listColumnInfos.Where(t => t.IsCanEdit).OrderBy(t => t.Index).ToList();

            Action<List<ViewManagerConlumnInfo>> updateAction = (columnInfos) =>
            {

                foreach (var item in columnInfos)
                {
                    var col = Columns.FirstOrDefault(t => (t.Header?.ToString() ?? "") == item.Name);
                    if (item.IsVisible)
                    {
                        if (col != null)
                        {
                            Columns.Remove(col);
                        }
                        var newCol = AllColumns.FirstOrDefault(t => (t.Header?.ToString() ?? "") == item.Name);
                        if (newCol != null)
                        {
                            Columns.Add(newCol);
                        }
                    }
                    else
                    {
                        if (col != null)
                        {
                            Columns.Remove(col);
                        }
                    }
                }

            };

            updateAction(modifyListColumnInfos);
        }

        public List<SpaceModel> Datas
        {
            get
            {
                // Models from an IFC model are kept by their own space test. Other models are kept
                // when their element is a Room if IsRoom is set, or a Space if it is not.
                this.datas = SelectedItem.Datas.OfType<SpaceModel>()
                            .Where(t => t.IsFromIfcModel ? t.IsSpaceFromIfcModel() : IsRoom ? t.Element is Autodesk.Revit.DB.Architecture.Room : t.Element is Autodesk.Revit.DB.Mechanical.Space).ToList();

                return this.datas;
            }
            set
            {
                OnPropertyChanged("Datas");
            }
        }

        public IList SelectedItems
        {
            get
            {
                return m_selectedItems;
            }
            set
            {
                m_selectedItems = value;
                OnPropertyChanged("SelectedItems");
            }
        }

        public bool IsChecked
        {
            // Writing each row's IsChecked cell fires DataTable_ColumnChanged, so every model in
            // the last built table follows the new value.
            get { return this.SelectedItem.IsChecked; }
            set
            {
                this.SelectedItem.IsChecked = value;
                if (this.datas != null)
                {
                    var title = "IsChecked";

                    for (int i = 0; i < datasTable.Rows.Count; i++)
                    {
                        datasTable.Rows[i][title] = value;
                    }
                }
                OnPropertyChanged("IsChecked");
            }
        }

        public override void UpdateMultiCheck(bool bChecked)
        {
            // When the number of selected rows equals the number of listed models, the whole list
            // is toggled through IsChecked. For example, 5 of 5 selected goes through IsChecked,
            // while 2 of 5 sets only those two rows. Their cell edits reach the models through
            // ColumnChanged.
            if (SelectedItems?.Count == datas?.Count)
            {
                IsChecked = bChecked;
            }
            else
            {
                foreach (var selectedItem in SelectedItems)
                {
                    if (selectedItem is DataRowView view)
                    {
                        view["IsChecked"] = bChecked;
                    }
                }
            }

        }

        public ICommand CopyCommand
        {
            get
            {
                // A new command is created on each read. It can run only while some item of the
                // link has IsChecked set; this looks at all of the link's data, not only the
                // filtered rows. The window closes with a true result only if the parameter is a
                // Window and PreCheckRepeat did not refuse.
                return new RelayCommand(param =>
                {
                    bool canCopy = true;
                    if (PreCheckRepeat != null)
                    {
                        canCopy = PreCheckRepeat(this);
                    }
                    if (param is Window window && canCopy)
                    {
                        window.DialogResult = true;
                    }
                }, param => SelectedItem.Datas.Any(t => t.IsChecked));
            }
        }

        private RelayCommand addParamCommand;
        public RelayCommand AddParamCommand
        {
            get
            {
                // Created once and reused.
                if (addParamCommand == null)
                {
                    addParamCommand = new RelayCommand(param =>
                    {

                        WinAddParameter winCustomTags = new WinAddParameter();
                        winCustomTags.Owner = (Window)param;
                        AddParameterVm vm = new AddParameterVm();
                        // The dialog edits the same list object as ColumnInfos, so the changes
                        // below are the ones UpdateColumns reads.
                        List<ViewManagerConlumnInfo> listColumnInfos = ColumnInfos;
                        vm.InitData(listColumnInfos);
                        winCustomTags.DataContext = vm;
                        if (winCustomTags.ShowDialog() == true)
                        {
                            // Every editable column is hidden first, then the chosen ones are
                            // shown with Index 999, 1000 and so on, in the dialog's order, which
                            // UpdateColumns uses to place them.
                            var order = 999;
                            listColumnInfos.ForEach(t =>
                            {
                                if (t.IsCanEdit) { t.IsVisible = false; };
                            });

                            foreach (var item in vm.Datas)
                            {
                                var col = listColumnInfos.FirstOrDefault(t => t.Id == item.SelectedItem.Id);
                                if (col != null)
                                {
                                    col.Index = order++;
                                    col.IsVisible = true;
                                }
                            }

                            UpdateColumns(ColumnInfos);
                            OnPropertyChanged("DatasTable");
                        }

                    });
                }

                return addParamCommand;
            }
        }

        public bool IsAllEnclosedRegion
        {
            get { return isAllEnclosedRegion; }
            set
            {
                isAllEnclosedRegion = value;
                OnPropertyChanged("IsAllEnclosedRegion");
            }
        }

        public bool IsAllEnclosedRegionEnable
        {
            get { return isAllEnclosedRegionEnable; }
            set
            {
                isAllEnclosedRegionEnable = value;
                OnPropertyChanged("IsAllEnclosedRegionEnable");
            }
        }

        public bool IsUseNamingInfo
        {
            get
            {
                return isUseNamingInfo;
            }
            set
            {

                isUseNamingInfo = value;
                OnPropertyChanged("IsUseNamingInfo");
            }
        }

        public bool IsUseNamingInfoEnable
        {
            get { return isUseNamingInfoEnable; }
            set
            {

                isUseNamingInfoEnable = value;
                OnPropertyChanged("IsUseNamingInfoEnable");
            }
        }

    }
}
