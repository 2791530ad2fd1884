/*
 * Lists the document's scope boxes in a wizard page and holds the user's renames, pin changes,
 * deletions and rows picked from linked models until they are applied to the Revit document.
 * InitData fills two lists from the document: a working list that the grid and commands edit, and
 * a snapshot of the loaded state. UpdateBtnStatus compares the two to enable Apply and Cancel.
 * ApplyBtn_Click writes all pending edits inside one transaction group and then rebuilds both
 * lists from the document, while UndoChanges rebuilds only the working list from the snapshot.
 * InitData must run before any command that uses the captured document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using SelvaLin;
using BelviLix.Plugins.Features1.UI;
using BelviLix.Plugins.Features1.UI.Models;
using BelviLix.Plugins.Features1.UI.Views;
using Welvidor.RevitAPI.Element;
using NorroVan;
using NorroVan.Models;
using NorroVan.Utils;
using NorroVan.ViewModels;
using NorroVan.Views;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;


namespace BelviLix.Plugins.Features1.UI.ViewModels
{
    [ProjectWizardVmAttribute(Name = "Scope Boxes", Order = 3, StyleName = "ScopeBoxesStyle")]
    public class ProjectWizardScopeBoxesVm : ProjectWizardBaseVm
    {
        #region Private Members
        /// <summary>
        /// Set only in InitData; until then the SelectedItems setter and AddGridBtn_Click have no
        /// document to work with.
        /// </summary>
        private UIDocument m_uiDoc;
        private Document m_doc;

        /// <summary>
        /// Snapshot of the boxes as loaded or as last applied; UpdateBtnStatus compares counts
        /// against it, GetNotInListElement draws deletion candidates from it and UndoChanges
        /// rebuilds from it.
        /// </summary>
        private List<ScopeBoxesModel> m_initialGridInfos;
        /// <summary>
        /// Working list, including rows only marked IsDeleted and rows from linked models
        /// (IsCurrent false); stays null until InitData runs.
        /// </summary>
        private List<ScopeBoxesModel> m_listScopeBoxesInfos;
        #endregion

        #region 构造函数

        public ProjectWizardScopeBoxesVm()
        {
            // Only the snapshot is created here, so the working list is null until InitData, which
            // UpdateBtnStatus and CheckIsNameUnique guard against.
            m_initialGridInfos = new List<ScopeBoxesModel>();
            InitCommandData();
        }

        public override void UpdateBtnStatus()
        {
            if (m_listScopeBoxesInfos == null)
                return;
            bool isEnable = false;

            // Any deleted, edited or linked-model row counts as a pending change.
            isEnable = m_listScopeBoxesInfos.ToList().Exists(x => x.IsDeleted || x.IsEdited||!x.IsCurrent);

            // A count difference also counts, for example 4 rows in the snapshot against 5 in the
            // working list.
            isEnable |= m_listScopeBoxesInfos.Count != m_initialGridInfos.Count;

            // A pin toggle counts when a row's IsEnable no longer matches its DefaultEnable.
            isEnable |= m_listScopeBoxesInfos.Any(t => t.IsEnable != t.DefaultEnable);

            IsApplyBtnEnable = isEnable;
            IsCancelBtnEnable = isEnable;
            IsEdited = isEnable;

            // Raised so the grid re-reads the filtered, sorted copy built by the ListGridInfos
            // getter.
            OnPropertyChanged(nameof(ListGridInfos));
        }
        #endregion

        #region Implement Override Methods
        /// <summary>
        /// Given to each row as its name check. A name equal to that of any row in the working
        /// list, including rows marked deleted, is rejected with a warning box. The comparison is
        /// ordinal and case-sensitive. Returns false when no list has been loaded yet.
        /// </summary>
        private bool CheckIsNameUnique(BaseData data, string newName)
        {
            if (m_listScopeBoxesInfos != null)
            {
                if (m_listScopeBoxesInfos.Exists(x => x.Name == newName))
                {
                    var msg = string.Format(NorroVanRes.UI_UniqueName, NorroVanRes.UI_ScopeBoxString);
                    var warning = NorroVanRes.UI_Warning_Title;
                    System.Windows.Forms.MessageBox.Show(msg, warning, MessageBoxButtons.OK);
                    return false;
                }
                else
                {
                    UpdateBtnStatus();
                    return true;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public override void InitData()
        {
            m_uiDoc = UIDoc;
            m_doc = m_uiDoc.Document;
            m_listScopeBoxesInfos = new List<ScopeBoxesModel>();
            // Working rows and snapshot rows are separate model instances built from the same
            // element, so edits to a working row leave the snapshot unchanged.
            m_initialGridInfos = new List<ScopeBoxesModel>();

            // Collects the elements of the scope box category; each element gets one working row
            // and one snapshot row.
            var fec = new FilteredElementCollector(m_uiDoc.Document).OfCategory(BuiltInCategory.OST_VolumeOfInterest);
            foreach (var element in fec.ToElements())
            {
                var helevatonInfo = new ScopeBoxesModel(element) { CheckIsNameUniquePredicate = CheckIsNameUnique };

                m_listScopeBoxesInfos.Add(helevatonInfo);
                m_initialGridInfos.Add(new ScopeBoxesModel(element) { CheckIsNameUniquePredicate = CheckIsNameUnique });
            }
            OnPropertyChanged(nameof(ListGridInfos));
            UpdateBtnStatus();
        }

        #endregion
        private void InitCommandData()
        {
            #region 按钮事件设置
            // The commands are built in the constructor, so bindings have them before InitData
            // runs.
            this.OnAddScopeBoxesCommand = new RelayCommand(param =>
            {
                this.AddGridBtn_Click(param);
            });

            this.RemoveCmd = new RelayCommand(param =>
            {
                this.Remove(param);
            });
            this.OnCopyFromLinkedModelCommand = new RelayCommand(param =>
            {
                this.CopyFromLinkedModelBtn_Click(param);
            });


            #endregion
        }
        #region UI数据绑定及UI事件
        /// <summary>
        /// 数据绑定集合
        /// </summary>
        public ObservableCollection<ScopeBoxesModel> ListGridInfos
        {
            get
            {
                // Each read builds a new collection that hides deleted rows and sorts by name;
                // changes made to that collection reach the working list only through the setter.
                return new ObservableCollection<ScopeBoxesModel>(
                    m_listScopeBoxesInfos
                        .Where(t => !t.IsDeleted)
                        .OrderBy(t => t.Name).ToList());
            }
            set
            {
                // Rows marked deleted are not in the bound collection, so assigning it drops them
                // from the working list.
                m_listScopeBoxesInfos = value.ToList();
                OnPropertyChanged(nameof(ListGridInfos));
            }
        }


        private IList m_selectedItems = new ArrayList();
        /// <summary>
        /// 选中的行
        /// </summary>
        public IList SelectedItems
        {
            get { return m_selectedItems; }
            set
            {
                m_selectedItems = value;
                // The Revit selection is first cleared with a list holding only InvalidElementId,
                // then set to the elements of the chosen rows whose ids are valid.
                m_uiDoc.Selection.SetElementIds(new List<ElementId>() { ElementId.InvalidElementId });
                List<ElementId> listId = new List<ElementId>();
                foreach (var t in m_selectedItems)
                {
                    var item = t as ScopeBoxesModel;

                    if (item.Element.Id != ElementId.InvalidElementId)
                        listId.Add(item.Element.Id);
                }
                m_uiDoc.Selection.SetElementIds(listId);
                OnPropertyChanged(nameof(SelectedItems));
            }
        }


        private RelayCommand pinCommand;
        public RelayCommand PinCommand
        {
            get
            {
                if (pinCommand == null)
                {
                    // The new state is the inverse of the clicked row's IsEnable and is applied to
                    // every selected row, so a mixed selection becomes uniform. For example,
                    // clicking a row with IsEnable true sets every selected row to false, which
                    // Apply turns into Pinned true.
                    pinCommand = new RelayCommand(param =>
                    {
                        var baseData = (BaseData)param;
                        if (baseData != null)
                        {
                            bool status = !baseData.IsEnable;
                            foreach (var t in this.SelectedItems)
                            {
                                var item = t as BaseData;
                                if (item != null)
                                    item.IsEnable = status;
                            }
                            UpdateBtnStatus();
                        }
                    });
                }
                return pinCommand;
            }
        }
        public RelayCommand OnAddScopeBoxesCommand { get; private set; }
        public RelayCommand RemoveCmd { get; private set; }
        public RelayCommand OnCopyFromLinkedModelCommand { get; private set; }

        public void AddGridBtn_Click(object param)
        {
            // Before the native command starts, a plan view is chosen through the director,
            // limited to floor, engineering and ceiling plans.
            var selectedViewDirector = new SelectedViewDirector(UIDoc);
            selectedViewDirector.Execute(new List<ViewType> { ViewType.FloorPlan, ViewType.EngineeringPlan, ViewType.CeilingPlan }, param as Window);

            RevitRubberPick.SendESC(ESCPurpose.SelectElement);
            RevitRubberPick.SendESC(ESCPurpose.SelectElement);

            var cmdId = "ID_VOLUME_OF_INTEREST";

            // Runs through the external event helper. If the command call throws, the transaction
            // is rolled back and the message is shown.
            ExternalEventHelper.Invoke((app) =>
            {
                using (Transaction tr = new Transaction(m_doc, "Added ScopeBoxes"))
                {
                    tr.Start();

                    try
                    {
                        // The native scope box command only starts through this call. The new box
                        // is not added to the list here, so it appears after Refresh.
                        InvokeCommand.Invoke(cmdId);
                        tr.Commit();
                    }
                    catch (Exception e)
                    {
                        tr.RollBack();
                        System.Windows.MessageBox.Show(e.Message);
                    }



                }
            }, "");

        }




        /// <summary>
        /// Rows are appended without any duplicate check, so callers filter them first. Each row
        /// gets the name check so later renames are validated.
        /// </summary>
        private void AddGridInfos(List<ScopeBoxesModel> gridInfos)
        {
            gridInfos.ForEach(t => t.CheckIsNameUniquePredicate = CheckIsNameUnique);

            m_listScopeBoxesInfos.AddRange(gridInfos);

            UpdateBtnStatus();
        }

        /// <summary>
        /// Only rows with IsEnable true are marked deleted, so rows that will be pinned stay.
        /// Nothing leaves the document until apply.
        /// </summary>
        private void Remove(object obj)
        {
            foreach (var t in this.SelectedItems)
            {
                var item = t as ScopeBoxesModel;

                if (item != null && item.IsEnable)
                    item.IsDeleted = true;
            }
            UpdateBtnStatus();

        }


        List<ScopeBoxesModel> PreDealDatas(List<ScopeBoxesModel> datas)
        {
            // Returns a shallow copy of the incoming rows without changing them.
            List<ScopeBoxesModel> res = new List<ScopeBoxesModel>(datas);

            return res;
        }
        public void CopyFromLinkedModelBtn_Click(object obj)
        {

            // The picked link rows go through PreDealDatas and then IsCheckRepeatScopeBoxesInfo,
            // which merges them into the working list.
            var datas = LinkInstanceFactory.GetLinkInstanceData<ScopeBoxesModel>(m_doc, obj as Window, PreDealDatas, data => IsCheckRepeatScopeBoxesInfo(ref data));
        }


        public void ApplyBtn_Click()
        {
            RevitRubberPick.SendESC(ESCPurpose.SelectElement);
            RevitRubberPick.SendESC(ESCPurpose.SelectElement);

            // All three inner transactions belong to one group that is assimilated at the end. Any
            // exception rolls the whole group back.
            ExternalEventHelper.Invoke((m) =>
            {
                var doc = m.ActiveUIDocument.Document;
                using (TransactionGroup tr = new TransactionGroup(doc, "Applied ScopeBoxer"))
                {
                    tr.Start();
                    try
                    {
                        // Rows whose element is no longer valid are dropped before any of their
                        // elements are read.
                        m_listScopeBoxesInfos.RemoveAll(t => !t.Element.IsValidObject);
                        DocumentExtension.Invoke(doc, (tx) =>
                        {
                            List<ElementId> ids = new List<ElementId>();
                            m_listScopeBoxesInfos.ForEach(t =>
                            {
                                // Only document rows marked deleted are removed; their elements
                                // are unpinned before deletion.
                                if (t.IsCurrent && t.IsDeleted)
                                {
                                    if (t.Element.Pinned)
                                        t.Element.Pinned = false;
                                    ids.Add(t.Element.Id);
                                }
                            });
                            doc.Delete(ids);
                            // Scope boxes that the page loaded but that no longer have a row in the
                            // list are deleted as well. Boxes added outside the list stay.
                            var notInListElement = GetNotInListElement(m_listScopeBoxesInfos).ToList();
                            doc.Delete(notInListElement);
                        }, "Deleted ScopeBoxes");

                        // Linked-model rows that were not deleted are the ones copied into the
                        // document.
                        var linkModelElements = m_listScopeBoxesInfos.Where(t => !t.IsCurrent && !t.IsDeleted).ToList();
                        List<ElementId> copyElementIds = new List<ElementId>();
                        if (linkModelElements.Count > 0)
                        {

                            DocumentExtension.Invoke(doc, (tx) =>
                            {
                                // The source document and transform are taken from the first link
                                // row only, and all link rows are copied with them.
                                var element = linkModelElements.FirstOrDefault();

                                CopyPasteOptions options = new CopyPasteOptions();
                                options.SetDuplicateTypeNamesHandler(new CopyEventHandler());
                                // The full link transform is applied, so a rotated link gives
                                // copies that are rotated as well as moved.
                                copyElementIds = ElementTransformUtils.CopyElements(element.LinkDoc,
                            linkModelElements.Select(t => t.Element.Id).ToList(), doc, element.Transform,
                            options).ToList();
                            }, "Copy ScopeBoxes");
                        }


                        DocumentExtension.Invoke(doc, (tx) =>
                        {
                            // A name is written only when the row's name differs from the
                            // element's. Pinned is always set to the inverse of IsEnable.
                            m_listScopeBoxesInfos.Where(t => t.IsCurrent && !t.IsDeleted).ToList().ForEach(info =>
                            {
                                if (info.Name != info.Element.Name)
                                    info.Element.get_Parameter(BuiltInParameter.VOLUME_OF_INTEREST_NAME).Set(info.Name);
                                info.Element.Pinned = !info.IsEnable;
                            });

                            //新添加
                            if (copyElementIds.Count > 0)
                            {
                                var newElements = copyElementIds.Select(t => doc.GetElement(t));
                                m_listScopeBoxesInfos.Where(t => !t.IsCurrent && !t.IsDeleted).ToList().ForEach(info =>
                                {
                                    // Copies are matched back to their rows by the source
                                    // element's name; the first copy with that name is used.
                                    Element current = newElements.FirstOrDefault(t => t.Name == info.Element.Name);
                                    if (current != null)
                                    {
                                        current.get_Parameter(BuiltInParameter.VOLUME_OF_INTEREST_NAME).Set(info.Name);
                                        current.Pinned = !info.IsEnable;
                                    }
                                });
                            }

                        }, "Apply ScopeBoxes");

                        // Assimilate merges the delete, copy and apply transactions into one undo
                        // entry.
                        tr.Assimilate();

                        // The snapshot is rebuilt together with the working list, so both hold the
                        // same elements and UpdateBtnStatus then finds no pending change.
                        m_initialGridInfos = new List<ScopeBoxesModel>();

                        m_listScopeBoxesInfos.RemoveAll(t => t.IsDeleted);

                        // Linked-model rows are left out. Their copies come back below as document
                        // rows built from the new element ids.
                        var list = m_listScopeBoxesInfos.Where(t => t.IsCurrent).ToList();
                        m_listScopeBoxesInfos.Clear();
                        foreach (var item in list)
                        {
                            m_listScopeBoxesInfos.Add(new ScopeBoxesModel(item.Element) { CheckIsNameUniquePredicate = this.CheckIsNameUnique });
                            m_initialGridInfos.Add(new ScopeBoxesModel(item.Element) { CheckIsNameUniquePredicate = this.CheckIsNameUnique });
                        }

                        foreach (var id in copyElementIds)
                        {
                            m_listScopeBoxesInfos.Add(new ScopeBoxesModel(doc.GetElement(id)) { CheckIsNameUniquePredicate = this.CheckIsNameUnique });
                            m_initialGridInfos.Add(new ScopeBoxesModel(doc.GetElement(id)) { CheckIsNameUniquePredicate = this.CheckIsNameUnique });
                        }

                        UpdateBtnStatus();
                    }

                    catch (Exception)
                    {
                        tr.RollBack();
                    }

                }


            }, "");
        }
        /// <summary>
        /// Returns the ids of snapshot elements that no working row refers to, matched by
        /// ElemId.GetValue. For example, snapshot ids 101, 102 and 103 with working rows for 101
        /// and 103 give 102. Elements that are no longer valid are skipped on both sides.
        /// </summary>
        private IEnumerable<ElementId> GetNotInListElement(List<ScopeBoxesModel> elements)
        {
            // Only the elements of the snapshot are candidates, so a box created since the page
            // was loaded is never taken for one that was removed from the list.
            var list = m_initialGridInfos.Select(t => t.Element).Where(t => t != null && t.IsValidObject);

            var dics = elements.Where(t => t.Element != null && t.Element.IsValidObject)
                .ToLookup(t => Welvidor.RevitAPI.Element.ElemId.GetValue(t.Element.Id));
            return list.Where(t => !dics.Contains(Welvidor.RevitAPI.Element.ElemId.GetValue(t.Id))).Select(t => t.Id);
        }




        /// <summary>
        /// Yes reloads everything from the document through InitData and discards unapplied edits.
        /// No leaves the edits in place.
        /// </summary>
        public void CancelBtn_Click()
        {
            var msg = NorroVanRes.UI_ScopeBoxesCancel;
            var warning = NorroVanRes.UI_Warning_Title;
            var state = System.Windows.Forms.MessageBox.Show(msg, warning, MessageBoxButtons.YesNo);
            if (state == System.Windows.Forms.DialogResult.Yes)
                InitData();
        }





        /// <summary>
        /// Returns false only when duplicates exist and the user picks Cancel. Yes overwrites the
        /// duplicates and No skips them. isTips is passed as false so UpdateGridInfos does not ask
        /// a second time.
        /// </summary>
        private bool IsCheckRepeatScopeBoxesInfo(ref List<ScopeBoxesModel> listGridInfos)
        {
            Dictionary<string, ScopeBoxesModel> dicRepeatLinkedGridInfos = GetRepeatGridInfos(ref listGridInfos);
            if (dicRepeatLinkedGridInfos.Count > 0)
            {
                string warning = NorroVanRes.UI_Warning_Title;
                string msg = string.Format(NorroVanRes.UI_ScopeBoxesExist, dicRepeatLinkedGridInfos.Count);
                var isTipRes = System.Windows.Forms.MessageBox.Show(msg, warning, MessageBoxButtons.YesNoCancel);
                if (isTipRes == System.Windows.Forms.DialogResult.Yes || isTipRes == System.Windows.Forms.DialogResult.No)
                {
                    bool isRepeatCover = isTipRes == System.Windows.Forms.DialogResult.Yes;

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
        /// An incoming row counts as a duplicate when its name matches a non-deleted working row,
        /// or when its element id equals that of the first row in any name group. Duplicates are
        /// keyed by the incoming row's name.
        /// </summary>
        private Dictionary<string, ScopeBoxesModel> GetRepeatGridInfos(ref List<ScopeBoxesModel> listGridInfos)
        {
            var dics_ = m_listScopeBoxesInfos.Where(t => !t.IsDeleted).ToLookup(x => x.Name);

            Dictionary<string, ScopeBoxesModel> dicRepeatLinkedGridInfos = new Dictionary<string, ScopeBoxesModel>();
            foreach (var gridInfo in listGridInfos)
            {
                if (dics_.Contains(gridInfo.Name) || dics_.Any(t => t.FirstOrDefault().Element.Id == gridInfo.Element.Id))
                    dicRepeatLinkedGridInfos.Add(gridInfo.Name, gridInfo);
            }
            return dicRepeatLinkedGridInfos;
        }



        /// <summary>
        /// Merges incoming rows into the working list. With cover, each duplicate finds its
        /// matching working row by name or element id. An incoming document row replaces that row
        /// and leaves the incoming list, while an incoming link row marks the existing row deleted
        /// and is appended later as a new row.
        /// </summary>
        private void UpdateGridInfos(ref List<ScopeBoxesModel> listGridInfos, bool isRepeatCover = false, bool isTips = true)
        {
            if (listGridInfos == null)
                return;

            var dicRepeatLinkedGridInfos = GetRepeatGridInfos(ref listGridInfos);

            #region 存在重复的GridName
            int updateCount = 0;
            if (dicRepeatLinkedGridInfos.Count > 0)
            {
                if (isTips)
                {
                    string warning = NorroVanRes.UI_Warning_Title;
                    string msg = string.Format(NorroVanRes.UI_ScopeBoxesExist, dicRepeatLinkedGridInfos.Count);
                    var isTipRes = System.Windows.Forms.MessageBox.Show(msg, warning, MessageBoxButtons.YesNoCancel);
                    if (isTipRes == System.Windows.Forms.DialogResult.Yes)
                    {
                        isRepeatCover = true;
                    }
                    else if (isTipRes == System.Windows.Forms.DialogResult.Cancel)
                        return;
                }

                if (isRepeatCover)
                {
                    foreach (var item in dicRepeatLinkedGridInfos)
                    {
                        // The match ignores rows already marked deleted, so a replaced row is not
                        // found twice.
                        var index = m_listScopeBoxesInfos.FindIndex(t => !t.IsDeleted && (t.Name == item.Key || t.Element.Id == item.Value.Element.Id));

                        ScopeBoxesModel model = item.Value;
                        if (model.IsCurrent)
                        {
                            m_listScopeBoxesInfos[index] = model;

                            //去除重复的
                            listGridInfos.Remove(model);
                        }
                        else
                            m_listScopeBoxesInfos[index].IsDeleted = true;

                        updateCount++;
                    }

                    // Newly added document rows whose element already has a working row only pass
                    // their name to that row and are not appended.
                    var newAdds = listGridInfos.Where(t => t.IsCurrent && t.IsNewlyAdded).ToList();
                    for (int i = 0; i < newAdds.Count; i++)
                    {
                        ScopeBoxesModel newAdd = newAdds[i];

                        var same = m_listScopeBoxesInfos.FirstOrDefault(t => !t.IsDeleted && t.Element.Id == newAdd.Element.Id);
                        if (same != null)
                        {
                            same.Name = newAdd.Name;
                            listGridInfos.Remove(newAdd);
                        }
                    }


                    // Whatever remains in the incoming list after the loops is appended.
                    UpdateBtnStatus();
                    AddGridInfos(listGridInfos);
                    return;
                }
                else
                {
                    // Without cover, every duplicate is dropped, because each one was stored under
                    // its own name.
                    var repeatCover = listGridInfos.FindAll(x => !dicRepeatLinkedGridInfos.ContainsKey(x.Name));

                    AddGridInfos(repeatCover);
                }
            }
            #endregion
            else
            {
                AddGridInfos(listGridInfos);

            }


        }
        /// <summary>
        /// 刷新表格数据
        /// </summary>
        /// <param name="param"></param>
        public override void Refresh(object param)
        {
            // Refreshing discards any unapplied edits, the same as a confirmed cancel.
            InitData();
        }

        #endregion

        #region IProjectWizardModule
        /// <summary>
        /// 应用或确定按钮（基础数据菜单的所有设置点击确定时触发）
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public override bool ApplyChanges(object param)
        {
            // Always returns false, whatever the apply does.
            ApplyBtn_Click();
            return false;
        }

        /// <summary>
        /// 撤销或取消（基础数据菜单的所有设置点击取消时触发）
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public override bool UndoChanges(object param)
        {
            // Rebuilds the working list with fresh models made from the snapshot elements, so
            // renames, deletion marks and linked-model rows disappear. The document is not
            // touched.
            m_listScopeBoxesInfos.Clear();

            foreach (var item in m_initialGridInfos)
            {
                m_listScopeBoxesInfos.Add(new ScopeBoxesModel(item.Element) { CheckIsNameUniquePredicate = CheckIsNameUnique });
            }
            UpdateBtnStatus();

            return false;
        }
        #endregion
    }
}
