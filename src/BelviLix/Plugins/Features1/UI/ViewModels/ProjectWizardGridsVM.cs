/*
 * Shows the document's grids and multi-segment grids as editable rows and writes the edits back to
 * the Revit model. Users can rename, retype, pin, remove, draw and copy grids from a linked model,
 * and assign scope boxes. InitData reads the grids twice: one copy becomes the baseline in
 * m_initialGridInfos, the other the editable ListGridInfos, and UpdateBtnStatus compares the two
 * to drive the Apply and Cancel buttons and IsEdited. Edits collect in ListOfRemovedId and in the
 * rows themselves until ApplyBtn_Click runs delete, multi-segment and single-grid transactions
 * inside one transaction group, then reloads. GridInfo's static hooks are pointed at this instance
 * in the constructor, so rows call back into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using Autodesk.Revit.DB;
using System.Collections;
using BelviLix.Plugins.Features1.UI.Models;
using SelvaLin;
using Welvidor.RevitAPI.Element;
using Autodesk.Revit.UI;
using NorroVan.ViewModels;
using BelviLix.Plugins.Features1.UI.Views;
using BelviLix.Plugins.Features1.UI.Utils;
using System.Reflection;
using NorroVan.Utils;
using NorroVan.Models;
using NorroVan;
using NorroVan.Views;


namespace BelviLix.Plugins.Features1.UI.ViewModels
{
    [ProjectWizardVm(Name = "Grids", Order = 5, StyleName = "GridsStyle")]
    public class ProjectWizardGridsVM : ProjectWizardBaseVm
    {
        /// <summary>
        /// Element ids of host grids to delete on Apply. Remove and the overwrite branch of
        /// UpdateGridInfos fill it, and InitData and UndoChanges clear it. Contains is checked
        /// before each add, so no id is queued twice.
        /// </summary>
        public List<ElementId> ListOfRemovedId { get; private set; } = new List<ElementId>();

        private UIDocument m_uiDoc;
        private Document m_doc;
        /// <summary>
        /// Baseline rows from a separate FilterGridList call, so editing a row in m_listGridInfos
        /// never changes the values compared against here.
        /// </summary>
        private List<GridInfo> m_initialGridInfos;
        private RelayCommand pinCommand;
        /// <summary>
        /// The first entry is always ScopeBoxInfo.Create(null); the real scope boxes of the
        /// document follow it.
        /// </summary>
        private ObservableCollection<ScopeBoxInfo> m_lstScopeBox;
        private ObservableCollection<GridInfo> m_listGridInfos;
        private ObservableCollection<GridTypeInfo> m_listGridTypes;
        public RelayCommand OnAddGridCommand { get; private set; }
        public RelayCommand RemoveCmd { get; private set; }
        public RelayCommand OnCopyFromLinkedModelCommand { get; private set; }
        public RelayCommand OnApplyCommand { get; private set; }
        public RelayCommand OnCancelCommand { get; private set; }

        /// <summary>
        /// Rows currently selected in the grid view; multi-edit, pin and remove all act on this
        /// list, and every item is cast to GridInfo or BaseData.
        /// </summary>
        private IList m_selectedItems = new ArrayList();
        private bool m_isApplyBtnEnable = true;
        private bool m_isCancelBtnEnable = true;

        /// <summary>
        /// The hooks are assigned through the GridInfo type, so they are shared by every GridInfo
        /// and point at the most recently constructed page.
        /// </summary>
        public ProjectWizardGridsVM()
            : base()
        {
            m_initialGridInfos = new List<GridInfo>();
            GridInfo.UpdateBtnStatus = UpdateBtnStatus;
            GridInfo.CheckIsNameUnique = CheckIsNameUnique;
            GridInfo.UpdateMultiSelType = UpdateMultiSelType;
            GridInfo.UpdateMultiScopeBox = UpdateMultiScopeBox;

            InitCommandData();
        }

        /// <summary>
        /// Returns early before InitData has built a list. Otherwise changes are flagged when any
        /// row reports HasChanged, when the row count differs from the baseline (add or remove), or
        /// when any pin state differs from its default. For example, removing one row of ten gives
        /// 9 against 10, so both buttons enable.
        /// </summary>
        public override void UpdateBtnStatus()
        {
            if (m_listGridInfos == null) { return; }
            bool isEnable = false;
            isEnable = m_listGridInfos.ToList().Exists(x => x.HasChanged());
            isEnable |= m_listGridInfos.Count != m_initialGridInfos.Count;
            isEnable |= m_listGridInfos.Any(t=>t.IsEnable != t.DefaultEnable);//selected status
            IsApplyBtnEnable = isEnable;
            IsCancelBtnEnable = isEnable;
            IsEdited = isEnable;
        }
        /// <summary>
        /// The check runs over every row, the edited one included. On a match it warns and returns
        /// before SetName, so the row keeps its old name.
        /// </summary>
        private void CheckIsNameUnique(GridInfo gridInfo, string newName)
        {
            if (m_listGridInfos != null)
            {
                List<GridInfo> lstGridInfos = m_listGridInfos.ToList();
                if (lstGridInfos.Exists(x => x.Name == newName))
                {
                    // Name is not unique
                    string str = string.Format(NorroVanRes.UI_UniqueName, NorroVanRes.UI_GridString);
                    string title = NorroVanRes.UI_Warning_Title;
                    System.Windows.Forms.MessageBox.Show(str, title, System.Windows.Forms.MessageBoxButtons.OK);
                    return;
                }
            }
            gridInfo.SetName(newName);
        }
        /// <summary>
        /// Copies the edited row's type code to every selected row, so changing the type on one
        /// selected row retypes the whole selection.
        /// </summary>
        private void UpdateMultiSelType(GridInfo gridInfo)
        {
            foreach (var item in SelectedItems)
            {
                GridInfo info = item as GridInfo;
                info.SetTypeCode(gridInfo.TypeCode);
            }
        }
        /// <summary>
        /// Only rows with IsSingleGrid take the scope box; multi-segment rows in the selection keep
        /// theirs.
        /// </summary>
        private void UpdateMultiScopeBox(GridInfo gridInfo)
        {
            foreach (var item in SelectedItems)
            {
                GridInfo info = item as GridInfo;
                if (info.IsSingleGrid)
                    info.SetScopeBox(gridInfo.ScopeBox);
            }
        }
        /// <summary>
        /// Collects every grid element type in the document. Code holds ElemId.GetValue of the type
        /// id and serves later as the lookup key in ApplyBtn_Click and CheckComboxValue. The field
        /// is replaced directly, so the change is raised by hand.
        /// </summary>
        private void InitGridTypes()
        {
            m_listGridTypes = new ObservableCollection<GridTypeInfo>();
            FilteredElementCollector collector = new FilteredElementCollector(m_uiDoc.Document)
                .OfCategory(BuiltInCategory.OST_Grids).WhereElementIsElementType();
            foreach (Element elem in collector)
            {
                ElementType type = elem as ElementType;
                GridTypeInfo gridType = new GridTypeInfo()
                {
                    TypeName = type.Name,
                    Code = ElemId.GetValue(type.Id)
                };
                m_listGridTypes.Add(gridType);
            }
            OnPropertyChanged("ListGridTypes");
        }
        private void InitScopeBox()
        {
            // The null-based entry is seeded first, so CheckComboxValue's fallback to First()
            // picks it rather than a real scope box.
            m_lstScopeBox = new ObservableCollection<ScopeBoxInfo>() { ScopeBoxInfo.Create(null) };
            var collector = new FilteredElementCollector(m_uiDoc.Document).OfCategory(BuiltInCategory.OST_VolumeOfInterest);
            IList<Autodesk.Revit.DB.Element> volumes = collector.ToElements();
            foreach (var element in volumes)
            {
                ScopeBoxInfo volumeInfo = new ScopeBoxInfo() { Name = element.Name, Id = element.Id };
                m_lstScopeBox.Add(volumeInfo);
            }
            OnPropertyChanged("ListScopeBox");
        }
        /// <summary>
        /// Multi-segment grids are collected first and their member grid ids recorded. Standalone
        /// grids are then added only if no chain contains them, so each member grid shows up once,
        /// inside its chain's row. Requires InitData to have set m_uiDoc and m_doc.
        /// </summary>
        public List<GridInfo> FilterGridList()
        {
            List<GridInfo> lstGridInfo = new List<GridInfo>();

            Document dbDoc = m_uiDoc.Document;

            List<ElementId> lstGridIds = new List<ElementId>();

            FilteredElementCollector collector = new FilteredElementCollector(dbDoc).OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_GridChains).OfClass(typeof(Autodesk.Revit.DB.MultiSegmentGrid));
            IEnumerable<MultiSegmentGrid> elements = collector.ToElements().OfType<MultiSegmentGrid>();
            foreach (MultiSegmentGrid element in elements)
            {
                lstGridIds.AddRange(element.GetGridIds());
                GridInfo info = new GridInfo(m_doc, element);
                lstGridInfo.Add(info);
            }
            FilteredElementCollector collector2 = new FilteredElementCollector(m_uiDoc.Document).OfCategory(BuiltInCategory.OST_Grids).OfClass(typeof(Grid));
            IEnumerable<Grid> elements2 = collector2.ToElements().OfType<Grid>();
            foreach (Grid element in elements2)
            {
                if (!lstGridIds.Contains(element.Id))
                {
                    GridInfo info = new GridInfo(m_doc, element);
                    lstGridInfo.Add(info);
                }
            }
            // Sorting relies on GridInfo's own comparison, so the order of both initial lists is
            // the same.
            lstGridInfo.Sort();
            return lstGridInfo;
        }

        /// <summary>
        /// Reads types and scope boxes before the grids, clears pending deletions, then reads the
        /// grids twice. The two reads produce distinct objects for the baseline and the editable
        /// list. UpdateBtnStatus then recomputes the button state against the fresh baseline.
        /// </summary>
        public override void InitData()
        {
            m_uiDoc = UIDoc;
            m_doc = m_uiDoc.Document;
            InitGridTypes();
            InitScopeBox();
            ListOfRemovedId.Clear();
            var info = FilterGridList();
            // get the grids from local document
            m_initialGridInfos = FilterGridList();
            // get a separate copy
            m_listGridInfos = new ObservableCollection<GridInfo>(info);
            OnPropertyChanged("ListGridInfos");
            UpdateBtnStatus();
        }

        /// <summary>
        /// The add and copy commands pass their parameter through, which the handlers treat as the
        /// owner window.
        /// </summary>
        private void InitCommandData()
        {
            OnAddGridCommand = new RelayCommand(param => AddGridBtn_Click(param));
            RemoveCmd = new RelayCommand(param => Remove(param));
            OnCopyFromLinkedModelCommand = new RelayCommand(param => CopyFromLinkedModelBtn_Click(param));
            OnApplyCommand = new RelayCommand(param => ApplyBtn_Click());
        }
        /// <summary>
        /// Created on first access. The clicked row's IsEnable is inverted and that single value is
        /// written to every selected row, so a mixed selection ends up uniform: clicking a row with
        /// IsEnable true sets all selected rows to false. IsEnable false later becomes Pinned true
        /// on Apply.
        /// </summary>
        public RelayCommand PinCommand
        {
            get
            {
                if (pinCommand == null)
                {
                    pinCommand = new RelayCommand(
                        param => {
                            //Select - Lock
                            var data = (BaseData)param;
                            if (data != null)
                            {
                                var value = !data.IsEnable;
                                foreach (var item in SelectedItems)
                                {
                                    var baseData = item as BaseData;
                                    if(baseData != null) baseData.IsEnable = value;
                                }
                                UpdateBtnStatus();
                            }
                        });
                }
                return pinCommand;
            }
        }
        public ObservableCollection<ScopeBoxInfo> ListScopeBox
        {
            get
            {
                return m_lstScopeBox;
            }
            set
            {
                m_lstScopeBox = value;
                OnPropertyChanged("ListScopeBox");
            }
        }
        public ObservableCollection<GridInfo> ListGridInfos
        {
            get
            {
                return m_listGridInfos;
            }
            set
            {
                m_listGridInfos = value;
                OnPropertyChanged("ListGridInfos");
            }
        }
        public ObservableCollection<GridTypeInfo> ListGridTypes
        {
            get
            {
                return m_listGridTypes;
            }
            set
            {
                m_listGridTypes = value;
                OnPropertyChanged("ListGridTypes");
            }
        }
        /// <summary>
        /// Mirrors the view selection into Revit. The selection is first reset to InvalidElementId,
        /// then set to the rows whose element is still valid and not from a linked document. Linked
        /// and deleted rows therefore stay out of the Revit selection.
        /// </summary>
        public IList SelectedItems
        {
            get { return m_selectedItems; }
            set
            {
                m_selectedItems = value;
                m_uiDoc.Selection.SetElementIds(new List<ElementId>() { ElementId.InvalidElementId });
                var lstId = new List<ElementId>();
                foreach (var item in m_selectedItems)
                {
                    var curveInfo = item as GridInfo;
                    if (curveInfo.Element.IsValidObject && !curveInfo.Element.Document.IsLinked)
                        lstId.Add(curveInfo.ElementId);
                }
                m_uiDoc.Selection.SetElementIds(lstId);
                OnPropertyChanged("SelectedItems");
            }
        }
        public bool IsApplyBtnEnable
        {
            get { return m_isApplyBtnEnable; }
            set
            {
                m_isApplyBtnEnable = value;
                OnPropertyChanged("IsApplyBtnEnable");
            }
        }
        public bool IsCancelBtnEnable
        {
            get { return m_isCancelBtnEnable; }
            set
            {
                m_isCancelBtnEnable = value;
                OnPropertyChanged("IsCancelBtnEnable");
            }
        }

        /// <summary>
        /// Lets the user pick a view of one of the listed types, sends Escape twice, and posts
        /// Revit's built-in Grid command. Nothing is added to ListGridInfos here; drawn grids enter
        /// the list when InitData runs again, for example through Refresh.
        /// </summary>
        public void AddGridBtn_Click(object param)
        {
            SelectedViewDirector gridFlowAction = new SelectedViewDirector(UIDoc);
            var selectGridTypes = new List<ViewType>
            {
                ViewType.FloorPlan,
                ViewType.Elevation,
                ViewType.CeilingPlan,
                ViewType.Section,
                ViewType.Detail,
                ViewType.EngineeringPlan
            };
            gridFlowAction.Execute(selectGridTypes, param as System.Windows.Window);

            RevitRubberPick.SendESC(ESCPurpose.OpenTool);
            RevitRubberPick.SendESC(ESCPurpose.OpenTool);
            //Call the drawing pane
            RevitCommandId postableCommandId = RevitCommandId.LookupPostableCommandId(PostableCommand.Grid);
            InvokeCommand.Invoke(postableCommandId.Name);
        }

        /// <summary>
        /// Rows whose type code matches no loaded type get the first type's code. Rows whose scope
        /// box name is not in the list get the list's first entry. For example, a row copied from a
        /// link with a type code absent from the host falls back to the first host grid type.
        /// </summary>
        private void CheckComboxValue()
        {
            if (m_listGridTypes.Count > 0)
            {
                GridTypeInfo gridType = m_listGridTypes.First();
                foreach (GridInfo gridInfo in m_listGridInfos)
                {
                    List<GridTypeInfo> lsts = m_listGridTypes.Where(m => m.Code == gridInfo.TypeCode).ToList();
                    if (null == lsts || lsts.Count < 1)
                    {
                        gridInfo.TypeCode = gridType.Code;
                    }
                }
            }
            if (m_lstScopeBox.Count > 0)
            {
                ScopeBoxInfo volumeInfo = m_lstScopeBox.First();
                foreach (GridInfo gridInfo in m_listGridInfos)
                {
                    List<ScopeBoxInfo> lsts = m_lstScopeBox.Where(m => m.Name == gridInfo.ScopeBox?.Name).ToList();
                    if (null == lsts || lsts.Count < 1)
                    {
                        gridInfo.ScopeBox = volumeInfo;
                    }
                }
            }
        }
        /// <summary>
        /// Builds a new sorted collection and assigns it through ListGridInfos, so bindings are
        /// notified of the replaced list rather than of single inserts.
        /// </summary>
        private void AddGridInfos(List<GridInfo> gridInfos)
        {
            List<GridInfo> temp = m_listGridInfos.ToList();
            temp.AddRange(gridInfos);
            temp.Sort();
            ListGridInfos = new ObservableCollection<GridInfo>(temp);
            UpdateBtnStatus();
        }
        /// <summary>
        /// Only unpinned rows (IsEnable true) are removed. Rows are gathered before any removal, so
        /// the loop over SelectedItems does not run while m_listGridInfos changes.
        /// </summary>
        private void Remove(object obj)
        {
            List<GridInfo> lstData = new List<GridInfo>();
            foreach (var item in SelectedItems)
            {
                GridInfo gridInfo = item as GridInfo;
                if (gridInfo != null && gridInfo.IsEnable) lstData.Add(gridInfo);
            }
            foreach (var item in lstData)
            {
                ElementId id = item.ElementId;
                // Linked rows leave the list but their ids are not queued, since they are not host
                // elements to delete.
                bool isLinked = item.Element != null && item.Element.IsValidObject && item.Element.Document.IsLinked;
                if (!isLinked && !ListOfRemovedId.Contains(id)) ListOfRemovedId.Add(id);
                m_listGridInfos.Remove(item);
            }
            UpdateBtnStatus();
        }

        /// <summary>
        /// Preprocesses rows picked from a linked model before they reach IsCheckRepeatGridInfo.
        /// Every multi-segment grid in that linked document becomes one row, whether or not any of
        /// its members was picked. A picked grid that belongs to a chain does not become its own
        /// row; it copies its curve and outline into the matching CurveInfo of the chain row. All
        /// other picked rows pass through unchanged. Returns an empty list for empty input.
        /// </summary>
        private List<GridInfo> PreDealDatas(List<GridInfo> datas)
        {
            List<GridInfo> newDatas = new List<GridInfo>();

            if (datas.Count < 1)
                return newDatas;

            // The document and the UpdateMultiChecked hook are taken from the first row, so all
            // rows are treated as coming from that one linked document.
            Document linkDoc = datas.FirstOrDefault().Element.Document;

            List<ElementId> lstGridIds = new List<ElementId>();

            FilteredElementCollector collector = new FilteredElementCollector(linkDoc).OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_GridChains).OfClass(typeof(Autodesk.Revit.DB.MultiSegmentGrid));
            IEnumerable<MultiSegmentGrid> elements = collector.ToElements().OfType<MultiSegmentGrid>();
            foreach (MultiSegmentGrid element in elements)
            {
                lstGridIds.AddRange(element.GetGridIds());
                GridInfo info = new GridInfo(linkDoc, element);
                info.UpdateMultiChecked = datas[0].UpdateMultiChecked;
                newDatas.Add(info);
            }

            foreach (GridInfo gridInfo in datas)
            {
                if (!lstGridIds.Contains(gridInfo.ElementId))
                {
                    newDatas.Add(gridInfo);
                }
                else
                {
                    foreach (GridInfo info in newDatas)
                    {
                        foreach (CurveInfo curveInfo in info.LstCurveInfo)
                        {
                            if (curveInfo.ElementId == gridInfo.ElementId)
                            {
                                // A picked single grid row holds one curve, so index 0 is its only
                                // curve.
                                curveInfo.GridCurve = gridInfo.LstCurveInfo[0].GridCurve;
                                curveInfo.GridOutline = gridInfo.LstCurveInfo[0].GridOutline;
                                break;
                            }
                        }
                    }
                }
            }
            newDatas.Sort();
            return newDatas;
        }
        /// <summary>
        /// The linked rows reach ListGridInfos through the IsCheckRepeatGridInfo callback, which
        /// calls UpdateGridInfos, and not through the returned list.
        /// </summary>
        public void CopyFromLinkedModelBtn_Click(object obj)
        {
            List<GridInfo> listGridInfos = LinkInstanceFactory.GetLinkInstanceData<GridInfo>
                    (m_doc, obj as Window, PreDealDatas, data => IsCheckRepeatGridInfo(ref data));
        }
        /// <summary>
        /// Orients the segments head to tail for CurveLoop.Create, using a distance tolerance of
        /// 1e-06. The first curve is reversed if its start touches either end of the second curve.
        /// Each later curve is reversed if its end touches either end of the one before it.
        /// Example: A runs from (0,0) to (10,0) and B from (10,10) to (10,0). B's end meets A, so B
        /// becomes (10,0) to (10,10), and A is kept.
        /// </summary>
        private void AdjustCurveLoop(ref List<Curve> lstCurve)
        {
            if (lstCurve.Count < 2)
                return;
            if (lstCurve[0].GetEndPoint(0).DistanceTo(lstCurve[1].GetEndPoint(0)) < 1e-06 || lstCurve[0].GetEndPoint(0).DistanceTo(lstCurve[1].GetEndPoint(1)) < 1e-06)
            {
                lstCurve[0] = lstCurve[0].CreateReversed();
            }
            for (int i = 1; i < lstCurve.Count; i++)
            {
                if (lstCurve[i].GetEndPoint(1).DistanceTo(lstCurve[i - 1].GetEndPoint(0)) < 1e-06 || lstCurve[i].GetEndPoint(1).DistanceTo(lstCurve[i - 1].GetEndPoint(1)) < 1e-06)
                {
                    lstCurve[i] = lstCurve[i].CreateReversed();
                }
            }
        }
        /// <summary>
        /// Falls back in order: the active view's sketch plane, then the first plan view that has
        /// one, then a new horizontal plane through the origin. The last case creates an element,
        /// so this must run inside an open transaction, as it does within Create Multi Grids.
        /// </summary>
        private ElementId GetValidSketchPlaneId(UIDocument uiDoc)
        {
            ElementId sketchPlaneId = ElementId.InvalidElementId;
            View view = uiDoc.ActiveView;
            if (view != null && view.SketchPlane != null)
            {
                sketchPlaneId = view.SketchPlane.Id;
            }
            if (ElementId.InvalidElementId == sketchPlaneId)
            {
                List<ViewPlan> lstDatas = UIDoc.Document.GetElements<ViewPlan>(BuiltInCategory.OST_Views, false);
                foreach (ViewPlan viewPlan in lstDatas)
                {
                    if (viewPlan.SketchPlane != null)
                    {
                        sketchPlaneId = viewPlan.SketchPlane.Id;
                        break;
                    }
                }
            }

            if (ElementId.InvalidElementId == sketchPlaneId)
            {
                Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
                SketchPlane tempSketchPlane = SketchPlane.Create(uiDoc.Document, plane);
                sketchPlaneId = tempSketchPlane.Id;
            }
            return sketchPlaneId;
        }
        /// <summary>
        /// Sends Escape twice to end any running tool, then does all model work inside
        /// ExternalEventHelper.Invoke. Deletion runs first, so a host grid replaced by a linked
        /// copy of the same name is gone before the copy is named. isOK is true only when both
        /// create transactions commit. The group is then assimilated into one undo step and
        /// InitData reloads both lists from the model. Any exception rolls back the whole group and
        /// shows the failure text.
        /// </summary>
        public void ApplyBtn_Click()
        {
            RevitRubberPick.SendESC(ESCPurpose.OpenTool);
            RevitRubberPick.SendESC(ESCPurpose.OpenTool);
            ExternalEventHelper.Invoke(m =>
            {
                UIDocument uiDoc = m.ActiveUIDocument;
                Document doc = uiDoc.Document;
                // Keyed by the type code taken from ElemId.GetValue, the same value rows store in
                // TypeCode.
                Dictionary<long, GridTypeInfo> dicTypeInfos = m_listGridTypes.ToDictionary(x => x.Code);
                // Maps scope box names to ids for ScopeBoxData.SetScopeBox; when two scope boxes
                // share a name, the first one found wins.
                Dictionary<string, ElementId> dicVolumeNameIdInfos = new Dictionary<string, ElementId>();
                IList<Autodesk.Revit.DB.Element> volumes = new FilteredElementCollector(m_uiDoc.Document).OfCategory(BuiltInCategory.OST_VolumeOfInterest).ToElements();
                foreach (var element in volumes)
                {
                    if (!dicVolumeNameIdInfos.ContainsKey(element.Name))
                    {
                        dicVolumeNameIdInfos.Add(element.Name, element.Id);
                    }
                }
                bool isOK = false;
                using (TransactionGroup tg = new TransactionGroup(doc))
                {
                    try
                    {
                        tg.Start();
                        //删除掉所有操作中需要删掉的对象
                        using (Transaction tran = new Transaction(doc, "Delete Grids"))
                        {
                            try
                            {
                                tran.Start();
                                doc.Delete(ListOfRemovedId);
                                tran.Commit();
                            }
                            catch (Exception ex)
                            {
                                if (tran.HasStarted())
                                    tran.RollBack();
                                throw ex;
                            }
                        }
                        //创建MultiSegmentGrid
                        using (Transaction tran = new Transaction(doc, "Create Multi Grids"))
                        {
                            try
                            {
                                // The failure preprocessor has to be set on the handling options
                                // before Start for this transaction to use it.
                                FailureHandlingOptions failureHandling = tran.GetFailureHandlingOptions();
                                failureHandling.SetFailuresPreprocessor(new AdminToolsFailuresPreProcessor());
                                tran.SetFailureHandlingOptions(failureHandling);
                                tran.Start();
                                Autodesk.Revit.DB.ElementId sketchPlaneId = GetValidSketchPlaneId(uiDoc);
                                foreach (GridInfo gridInfo in m_listGridInfos)
                                {
                                    // With no grid types loaded every row is skipped. Otherwise a
                                    // row whose TypeCode is not found falls back to the first
                                    // type.
                                    if (dicTypeInfos.Count < 1)
                                        continue;
                                    ElementId gridTypeElementId = ElemId.Create(dicTypeInfos.FirstOrDefault().Value.Code);
                                    if (dicTypeInfos.ContainsKey(gridInfo.TypeCode))
                                    {
                                        gridTypeElementId = ElemId.Create(dicTypeInfos[gridInfo.TypeCode].Code);
                                    }
                                    // Only rows with two or more curves are chains; single-curve
                                    // rows are handled by the next transaction, and rows with no
                                    // curves by neither.
                                    if (gridInfo.LstCurveInfo.Count <= 1)
                                        continue;
                                    MultiSegmentGrid multiGrid = gridInfo.Element as MultiSegmentGrid;
                                    // Rows with no element or from a link get a new multi-segment
                                    // grid built from their curves. Local chains are updated in
                                    // place.
                                    if (null == gridInfo.Element || gridInfo.Element.Document.IsLinked)
                                    {
                                        List<Curve> listCurves = new List<Curve>();
                                        foreach (CurveInfo curveInfo in gridInfo.LstCurveInfo)
                                        {
                                            listCurves.Add(curveInfo.GridCurve);
                                        }
                                        AdjustCurveLoop(ref listCurves);
                                        CurveLoop lstCurveLoop = CurveLoop.Create(listCurves);
                                        ElementId multiSegmentGridId = MultiSegmentGrid.Create(doc, gridTypeElementId, lstCurveLoop, sketchPlaneId);
                                        multiGrid = doc.GetElement(multiSegmentGridId) as MultiSegmentGrid;
                                        if (null == multiGrid)
                                            continue;
                                        // The model is regenerated before the new chain's
                                        // parameters and member grids are set below.
                                        doc.Regenerate();
                                        gridInfo.Element = multiGrid;
                                    }

                                    Parameter nameParam = multiGrid.get_Parameter(BuiltInParameter.DATUM_TEXT);
                                    if (null != nameParam)
                                    {
                                        nameParam.Set(gridInfo.Name);
                                    }
                                    Parameter symbolParam = multiGrid.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM);
                                    if (null != symbolParam)
                                    {
                                        symbolParam.Set(gridTypeElementId);
                                    }
                                    //MSG Grid里面的Grid统一使用第一个的属性
                                    foreach (ElementId id in multiGrid.GetGridIds())
                                    {
                                        Grid grid = doc.GetElement(id) as Grid;
                                        if (null != grid)
                                        {
                                            // Each member grid takes the Z range of the first
                                            // curve's outline.
                                            grid.SetVerticalExtents(gridInfo.LstCurveInfo[0].GridOutline.MinimumPoint.Z, gridInfo.LstCurveInfo[0].GridOutline.MaximumPoint.Z);
                                        }
                                    }
                                    // IsEnable false means the row is locked, so it is written as
                                    // pinned.
                                    multiGrid.Pinned = !gridInfo.IsEnable;
                                }
                                bool applySuccess = false;
                                if (Autodesk.Revit.DB.TransactionStatus.Committed == tran.Commit())
                                {
                                    applySuccess = true;
                                }
                                // isOK is assigned here and combined with &= after the single-grid
                                // transaction, so both commits must succeed.
                                isOK = applySuccess;
                            }
                            catch (Exception ex)
                            {
                                if (tran.HasStarted())
                                    tran.RollBack();
                                throw ex;
                            }
                        }

                        //创建Grid
                        using (Transaction tran = new Transaction(doc, "Create Single Grids"))
                        {
                            try
                            {
                                FailureHandlingOptions failureHandling = tran.GetFailureHandlingOptions();
                                failureHandling.SetFailuresPreprocessor(new AdminToolsFailuresPreProcessor());
                                tran.SetFailureHandlingOptions(failureHandling);
                                tran.Start();
                                foreach (GridInfo gridInfo in m_listGridInfos)
                                {
                                    if (dicTypeInfos.Count < 1)
                                        continue;
                                    ElementId gridTypeElementId = ElemId.Create(dicTypeInfos.FirstOrDefault().Value.Code);
                                    if (dicTypeInfos.ContainsKey(gridInfo.TypeCode))
                                    {
                                        gridTypeElementId = ElemId.Create(dicTypeInfos[gridInfo.TypeCode].Code);
                                    }
                                    // Only one-curve rows are single grids.
                                    if (1 != gridInfo.LstCurveInfo.Count)
                                        continue;
                                    foreach (CurveInfo curveInfo in gridInfo.LstCurveInfo)
                                    {
                                        // Line
                                        var line = curveInfo.GridCurve as Line;
                                        Grid grid = null;
                                        // A new grid is made when the stored element is no longer
                                        // valid or comes from a link. The curve must be a Line or
                                        // an Arc; otherwise grid stays null and the row is
                                        // skipped.
                                        if (!curveInfo.Element.IsValidObject || (curveInfo.Element.IsValidObject && curveInfo.Element.Document.IsLinked))
                                        {
                                            if (null != line)
                                            {
                                                // Grid from line
                                                grid = Grid.Create(doc, line);
                                            }
                                            else
                                            {
                                                // Grid from arc
                                                var arc = curveInfo.GridCurve as Arc;
                                                if (null != arc)
                                                {
                                                    grid = Grid.Create(doc, arc);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            grid = curveInfo.Element as Grid;
                                        }
                                        if (null != grid)
                                        {
                                            // The row now refers to the host grid, so later passes
                                            // see a valid local element.
                                            curveInfo.Element = grid;
                                            Parameter nameParam = grid.get_Parameter(BuiltInParameter.DATUM_TEXT);
                                            if (null != nameParam)
                                            {
                                                nameParam.Set(gridInfo.Name);
                                            }
                                            Parameter symbolParam = grid.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM);
                                            if (null != symbolParam)
                                            {
                                                symbolParam.Set(gridTypeElementId);
                                            }
                                            var outline = grid.GetExtents();
                                            // Vertical extents are rewritten only when either
                                            // outline corner differs under
                                            // DocumentExtension.IsEqualEx.
                                            if (!DocumentExtension.IsEqualEx(outline.MaximumPoint, curveInfo.GridOutline.MaximumPoint) || !DocumentExtension.IsEqualEx(outline.MinimumPoint, curveInfo.GridOutline.MinimumPoint))
                                            {
                                                grid.SetVerticalExtents(curveInfo.GridOutline.MinimumPoint.Z, curveInfo.GridOutline.MaximumPoint.Z);
                                            }
                                            ScopeBoxData.SetScopeBox(grid, gridInfo.ScopeBox, dicVolumeNameIdInfos);
                                            grid.Pinned = !gridInfo.IsEnable;
                                        }
                                    }
                                }
                                bool applySuccess = false;
                                if (Autodesk.Revit.DB.TransactionStatus.Committed == tran.Commit())
                                {
                                    applySuccess = true;
                                }
                                isOK &= applySuccess;
                            }
                            catch (Exception ex)
                            {
                                if (tran.HasStarted())
                                    tran.RollBack();
                                throw ex;
                            }
                        }
                        if (isOK)
                        {
                            // Assimilate merges the three transactions into a single undo entry.
                            // The reload afterwards makes the baseline match the model again.
                            isOK = (Autodesk.Revit.DB.TransactionStatus.Committed == tg.Assimilate());
                            if (isOK)
                            {
                                this.InitData();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (tg.HasStarted())
                            tg.RollBack();
                        string str = NorroVanRes.UI_Apply_Failed + "\r\n" + ex.Message;
                        System.Windows.Forms.MessageBox.Show(str, NorroVanRes.UI_Warning_Title, System.Windows.Forms.MessageBoxButtons.OK);
                    }
                }
            }, "");
        }
        /// <summary>
        /// Callback given to LinkInstanceFactory. It counts incoming rows whose names already exist
        /// locally. With none, every row is added. Yes overwrites the local duplicates, No drops
        /// the incoming ones, and any other answer returns false with nothing added. Example:
        /// incoming A, B, C with a local B gives a count of 1; Yes replaces local B and queues its
        /// id for deletion, then appends A and C.
        /// </summary>
        private bool IsCheckRepeatGridInfo(ref List<GridInfo> listGridInfos)
        {
            Dictionary<string, GridInfo> dicRepeatLinkedGridInfos = GetRepeatGridInfos(ref listGridInfos);
            if (dicRepeatLinkedGridInfos.Count > 0)
            {
                string strTitle = NorroVanRes.UI_Warning_Title;
                string strMessage = string.Format(NorroVanRes.UI_GridsExist, dicRepeatLinkedGridInfos.Count);
                var dialogResult = System.Windows.Forms.MessageBox.Show(strMessage, strTitle, System.Windows.Forms.MessageBoxButtons.YesNoCancel);
                if (dialogResult == System.Windows.Forms.DialogResult.Yes || dialogResult == System.Windows.Forms.DialogResult.No)
                {
                    bool isRepeatCover = dialogResult == System.Windows.Forms.DialogResult.Yes;
                    // isTips is false because the user has already answered here.
                    UpdateGridInfos(ref listGridInfos, isRepeatCover, false);
                    return true;
                }
            }
            else
            {
                UpdateGridInfos(ref listGridInfos, false, false);
                return true;
            }
            return false;
        } 
        /// <summary>
        /// Matches by Name only. Names must be unique among local rows and among the incoming rows
        /// that match one, since ToDictionary and Add reject a repeated key.
        /// </summary>
        private Dictionary<string, GridInfo> GetRepeatGridInfos(ref List<GridInfo> listGridInfos)
        {
            //判断当前document如果某些GridInfo重合，则提示用户
            Dictionary<string, GridInfo> dicLocalGridInfos = m_listGridInfos.ToDictionary(x => x.Name);
            Dictionary<string, GridInfo> dicRepeatLinkedGridInfos = new Dictionary<string, GridInfo>();
            foreach (GridInfo gridInfo in listGridInfos)
            {
                if (dicLocalGridInfos.ContainsKey(gridInfo.Name))
                {
                    dicRepeatLinkedGridInfos.Add(gridInfo.Name, gridInfo);
                }
            }
            return dicRepeatLinkedGridInfos;
        }
        /// <summary>
        /// Indexes local rows by name, then finds incoming duplicates. When isTips is set it asks
        /// the user itself: Yes turns on overwrite, Cancel returns with no change, and No keeps the
        /// passed isRepeatCover. Overwritten local rows keep their position and their ids are
        /// queued for deletion. Duplicates are then dropped from the incoming list. Types and scope
        /// boxes are reloaded before the remaining rows are appended, and CheckComboxValue then
        /// maps unknown types and scope boxes to the first entries.
        /// </summary>
        private void UpdateGridInfos(ref List<GridInfo> listGridInfos, bool isRepeatCover = false, bool isTips = true)
        {
            if (listGridInfos == null)
                return;
            List<GridInfo> temp = m_listGridInfos.ToList();
            Dictionary<string, int> dicLocalGridInfoRows = new Dictionary<string, int>();
            int nIndex = 0;
            foreach (GridInfo info in temp)
            {
                dicLocalGridInfoRows.Add(info.Name, nIndex++);
            }
            Dictionary<string, GridInfo> dicRepeatLinkedGridInfos = GetRepeatGridInfos(ref listGridInfos);
            if (dicRepeatLinkedGridInfos.Count > 0)
            {
                if (isTips)
                {
                    string strTitle = NorroVanRes.UI_Warning_Title;
                    string strMessage = string.Format(NorroVanRes.UI_GridsExist, dicRepeatLinkedGridInfos.Count);
                    var dialogResult = System.Windows.Forms.MessageBox.Show(strMessage, strTitle, System.Windows.Forms.MessageBoxButtons.YesNoCancel);
                    if (dialogResult == System.Windows.Forms.DialogResult.Yes)
                    {
                        isRepeatCover = true;
                    }
                    else if (dialogResult == System.Windows.Forms.DialogResult.Cancel)
                    {
                        return;
                    }
                }
                if (isRepeatCover)
                {
                    foreach (var kv in dicRepeatLinkedGridInfos)
                    {
                        int nLocalRow = dicLocalGridInfoRows[kv.Key];
                        var id = temp[nLocalRow].ElementId;
                        if (!ListOfRemovedId.Contains(id))
                            ListOfRemovedId.Add(id);
                        // The incoming row takes the local row's index, so the overwritten grid
                        // stays where it was in the list.
                        temp[nLocalRow] = kv.Value;
                    }
                    ListGridInfos = new ObservableCollection<GridInfo>(temp);
                    UpdateBtnStatus();
                }
                listGridInfos = listGridInfos.FindAll(x => !dicRepeatLinkedGridInfos.ContainsKey(x.Name));
            }
            // These calls replace m_listGridTypes and m_lstScopeBox, so CheckComboxValue matches
            // against freshly read lists.
            InitGridTypes();
            InitScopeBox();
            AddGridInfos(listGridInfos);
            CheckComboxValue();
        }

        /// <summary>
        /// Rereads the model, which discards every pending edit and queued deletion.
        /// </summary>
        public override void Refresh(object param)
        {
            this.InitData();
        }
        /// <summary>
        /// Returns false in every case; the apply reports failure through its own message box.
        /// </summary>
        public override bool ApplyChanges(object param)
        {
            ApplyBtn_Click();
            return false;
        }
        /// <summary>
        /// Rebuilds the editable list from the baseline and clears queued deletions. Each row is
        /// cloned, and then every public property that is both readable and writable is copied from
        /// the baseline row onto the clone through reflection.
        /// </summary>
        public override bool UndoChanges(object param)
        {
            m_listGridInfos = null;
            ListOfRemovedId.Clear();
            List<GridInfo> list = m_initialGridInfos.Select(item =>
            {
                GridInfo temp = item.Clone();
                PropertyInfo[] properties = typeof(GridInfo).GetProperties();
                foreach (var p in properties)
                    if (p.CanRead && p.CanWrite)
                        p.SetValue(temp, p.GetValue(item));
                return temp;

            }).ToList();
            ListGridInfos = new ObservableCollection<GridInfo>(list);
            UpdateBtnStatus();
            return false;
        }
    }
}
