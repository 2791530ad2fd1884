/*
 * Backs the Levels page of a project wizard inside Revit. It loads every Level of the active
 * document into an editable list of ProjectWizardLevel rows and lets the user duplicate, remove,
 * batch-create, pin, re-base and import levels from a linked model before writing the result back
 * to the document. Edits only touch the in-memory rows: deletions are queued by element id in
 * ListOfRemovedLevelsElementId, and ApplyLevels later deletes, copies, creates and updates the
 * real levels inside one transaction group. InitData must run before any command, because it sets
 * the document, the row list, the scope-box list and the elevation base that the commands read. A
 * snapshot taken by InitData and RecordInitMembers is what UpdateBtnStatus compares against to
 * enable Apply and Cancel, and what RestoreLevels returns to.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BelviLix.Plugins.Features1.UI.Models;
using BelviLix.Plugins.Features1.UI.Views;
using SelvaLin;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using NorroVan;
using NorroVan.Models;
using NorroVan.Utils;
using NorroVanRes = NorroVan.NorroVanRes;
using NorroVan.ViewModels;

using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using DataGrid = System.Windows.Controls.DataGrid;
using Binding = System.Windows.Data.Binding;
using Point = System.Windows.Point;
using View = Autodesk.Revit.DB.View;

namespace BelviLix.Plugins.Features1.UI.ViewModels
{
    /// <summary>
    /// Levels page view model. Rows live in m_listOfLevels, exposed as ListOfLevels, and are mostly
    /// kept sorted by descending elevation. Each rebuild replaces the collection object, so
    /// anything still holding the old collection no longer sees changes.
    /// </summary>
    [ProjectWizardVmAttribute(Name = "Levels", Order = 4, StyleName = "LevelsStyle")]
    public class ProjectWizardLevelsVM : ProjectWizardBaseVm
    {
        /// <summary>
        /// Active document, set by InitData from UIDoc. Every collector and transaction here reads
        /// it.
        /// </summary>
        private Document m_doc = null;
        /// <summary>
        /// Rows currently selected in the grid. Remove, the pin command and the bulk scope-box and
        /// storey edits act on these.
        /// </summary>
        IList m_selectedItems = new ArrayList();
        /// <summary>
        /// Snapshot of the rows taken at load or after a successful apply. UpdateBtnStatus compares
        /// against it and RestoreLevels returns to it. It holds the same row objects as the live
        /// list, not copies.
        /// </summary>
        private List<ProjectWizardLevel> m_initListOfLevels = null;
        /// <summary>
        /// Elevation base chosen at load. UpdateBtnStatus compares its Code with the one currently
        /// selected.
        /// </summary>
        private ElevationBase m_initElevationBase = null;

        /// <summary>
        /// Element ids of project levels the user removed or overwrote, added without duplicates.
        /// Nothing is deleted from the document until ApplyLevels runs.
        /// </summary>
        public List<ElementId> ListOfRemovedLevelsElementId { get; private set; } = new List<ElementId>();
        /// <summary>
        /// Input model of the batch-create dialog: bottom elevation, height, count and numbering.
        /// </summary>
        private ProjectWizardCreateLevelsM m_mutipleLevels = null;
        private bool m_isEnabled = false;
        private ObservableCollection<ProjectWizardLevel> m_listOfLevels = null;
        /// <summary>
        /// Scope-box choices offered to the rows, rebuilt by InitScopeBox.
        /// </summary>
        private ObservableCollection<ScopeBoxInfo> m_lstScopeBox = null;
        /// <summary>
        /// BaseElevation of the base point whose Code is 0, found by InitElevationBase. It is
        /// passed to each row when the elevation base changes, and it is added to linked elevations
        /// when the selected base has Code 1.
        /// </summary>
        private double m_dProjectBaseElevation = 0.0;
        /// <summary>
        /// Base points of the document as ElevationBase items sorted by Code, shown as the
        /// elevation-base choices.
        /// </summary>
        private ObservableCollection<ElevationBase> m_lstElevationBase = new ObservableCollection<ElevationBase>();
        private ElevationBase m_selectedElevationBase = null;


        /// <summary>
        /// Hooks the row class's static callbacks to this instance, so an edit in a row can reach
        /// back here to refresh the buttons, resort, validate names, and spread scope-box and
        /// storey edits over the selection. Because the callbacks are static, they point to the
        /// most recently constructed view model.
        /// </summary>
        public ProjectWizardLevelsVM()
        {
            ProjectWizardLevel.UpdateBtnStatus = UpdateBtnStatus;
            ProjectWizardLevel.OrderByElevationAction = LevelsOrderByElevation;
            ProjectWizardLevel.CheckIsNameUniqueAction = CheckUniqueName;
            ProjectWizardLevel.UpdateMultiScopeBox = UpdateMultiScopeBox;
            ProjectWizardLevel.UpdateMultiBuildCheck = UpdateMultiBuildCheck;
            InitCommandData();

        }
   
        /// <summary>
        /// Called after a row is renamed. The row is checked against a copy of the list without
        /// itself, so its own name does not count as a duplicate. On a clash the warning offers
        /// only OK, and the row goes back to oldName.
        /// </summary>
        private void CheckUniqueName(ProjectWizardLevel level, string oldName)
        {
            ObservableCollection<ProjectWizardLevel> tmp = new ObservableCollection<ProjectWizardLevel>(m_listOfLevels);
            tmp.Remove(level);
            bool bDuplicated = ProjectWizardLevelUtility.DetectDuplicateName(level.Name, tmp);
            if (bDuplicated)
            {
                string msg = String.Format(NorroVanRes.UI_UniqueName, NorroVanRes.UI_LevelString);
                string caption = NorroVanRes.UI_Warning_Title;
                System.Windows.Forms.DialogResult rst = System.Windows.Forms.MessageBox.Show(msg, caption, MessageBoxButtons.OK);
                if (System.Windows.Forms.DialogResult.OK == rst)
                {
                    level.restoreName(oldName);
                }
            }
        }

        /// <summary>
        /// Apply, Cancel and IsEdited are turned on if any of these hold: a row reports HasChanged,
        /// the row count differs from the snapshot, a row is not found in the snapshot, the
        /// selected elevation base Code differs from the initial one, or a row's IsEnable differs
        /// from its DefaultEnable. The method returns early before InitData has built the list.
        /// </summary>
        public override void UpdateBtnStatus()
        {
            if (null == m_listOfLevels) { return; }

            bool enable = false;

            enable = m_listOfLevels.ToList().Exists(x => x.HasChanged());

            if (null != m_initListOfLevels)
            {
                enable |= m_listOfLevels.Count != m_initListOfLevels.Count;
                bool exist = true;
                // Membership is checked only when the counts match, because differing counts have
                // already enabled the buttons. This catches rows that were swapped for others
                // while the count stayed the same, as judged by ProjectWizardLevel's equality.
                if (m_listOfLevels.Count == m_initListOfLevels.Count)
                {
                    foreach (var item in m_listOfLevels)
                    {
                        exist = m_initListOfLevels.Contains(item);
                        if (!exist)
                        {
                            break;
                        }
                    }
                }
                enable |= !exist;
            }
            if (null != m_initElevationBase && null != m_selectedElevationBase)
            {
                enable |= !(m_initElevationBase.Code == m_selectedElevationBase.Code);
            }
            enable |= m_listOfLevels.Any(t => t.IsEnable != t.DefaultEnable);
            IsApplyBtnEnable = enable;
            IsCancelBtnEnable = enable;
            IsEdited = enable;

        }

        /// <summary>
        /// Resorts the rows highest first. It is registered as a row callback, so editing an
        /// elevation moves that row to its place in the list.
        /// </summary>
        private void LevelsOrderByElevation()
        {
            ListOfLevels = new ObservableCollection<ProjectWizardLevel>(ListOfLevels.OrderByDescending(o => o.Elevation));
            OnPropertyChanged("ListOfLevels");
        }

        /// <summary>
        /// Binds each command to its handler. The command parameter is passed through unchanged; it
        /// is a row, a window or a grid, depending on the command.
        /// </summary>
        private void InitCommandData()
        {
            DuplicateCmd = new RelayCommand((param) => {
                Duplicate(param);
            });
            RemoveCmd = new RelayCommand((param) => {
                Remove(param);
            });
            CreateLevelsCmd = new RelayCommand((param) => {
                CreateLevels(param);
                

            });
            OnCopyFromLinkedModelCommand = new RelayCommand((param) => {
                CopyFromLinkedModel(param);
            });
            LevelsApplyCmd = new RelayCommand((param) => {
                LevelsApply(param);
            });
            LevelsCancelCmd = new RelayCommand((param) => {
                LevelsCancel(param);
            });
            HandleEnterKeyCmd = new RelayCommand((param) =>
            {
                HandleEnterKey(param);
            });
        }

       
        /// <summary>
        /// The parameter is the row whose duplicate button was pressed. The copy is inserted at
        /// that row's index, directly above it, and becomes the only selected row. Example: with
        /// rows [L3, L2, L1], duplicating L2 at index 1 gives [L3, copy, L2, L1].
        /// </summary>
        private void Duplicate(object obj)
        {
            ProjectWizardLevel level2Dup = (ProjectWizardLevel)obj;
            int index = m_listOfLevels.IndexOf(level2Dup);
            //create a new level
            ProjectWizardLevel newLevel = new ProjectWizardLevel(level2Dup, m_listOfLevels);
            ListOfLevels.Insert(index, newLevel);
            SelectedItems.Clear();
            SelectedItems.Add(newLevel);
            // Only a copy placed at the top of the list triggers a full resort by elevation.
            if (0 == index)
            {
                ListOfLevels = new ObservableCollection<ProjectWizardLevel>(ListOfLevels.OrderByDescending(o => o.Elevation));
                OnPropertyChanged("ListOfLevels");
            }
            UpdateBtnStatus();
        }

        /// <summary>
        /// Removes the selected rows whose IsEnable is true. Rows with IsEnable false, which
        /// PinCommand uses for pinned rows, are left in place. Rows for levels that exist in the
        /// project queue their element id for deletion. Rows that only existed in the list are
        /// simply dropped.
        /// </summary>
        private void Remove(object obj)
        {
            List<ProjectWizardLevel> toBeDeleted = new List<ProjectWizardLevel>();
           
            foreach (var item in SelectedItems)
            {
                ProjectWizardLevel levelInfo = item as ProjectWizardLevel;
                if (null!=levelInfo && levelInfo.IsEnable)
                {
                    toBeDeleted.Add(levelInfo);
                }

            }
           
            foreach (var item in toBeDeleted)
            {
                if (item.IsLevelInCurrProj)
                {
                    ElementId id = item.LevelElementId;
                    if (!ListOfRemovedLevelsElementId.Contains(id))
                    {
                        ListOfRemovedLevelsElementId.Add(id);
                    }
                }

                m_listOfLevels.Remove(item);

            }
            UpdateBtnStatus();
        }

        /// <summary>
        /// Batch-creates rows from the dialog's MutipleLevels settings. The dialog uses this view
        /// model as its DataContext, so it edits m_mutipleLevels directly, and CreateLevelsOkCmd
        /// closes it with DialogResult true. Any other way of closing the dialog returns here
        /// without changes.
        /// </summary>
        private void CreateLevels(object obj)
        {
            // Switches the thread's UI culture to ViewManager.StaticData.RevitCulture before the
            // dialog is built, so its resources load in that culture.
            System.Threading.Thread.CurrentThread.CurrentUICulture = NorroVan.ViewModels.ViewManager.StaticData.RevitCulture;
  
            Window owner = obj as Window;

            ProjectWizardCreateLevels dialog = new ProjectWizardCreateLevels();
            dialog.Owner = owner;
            dialog.DataContext = this;
            if (!dialog.ShowDialog().GetValueOrDefault())
            {
                return;
            }

            double dFirstlevelOfElevation = m_mutipleLevels.BottomLevelElev;
            double dHeight = m_mutipleLevels.LevelHeight;
            int nCount = m_mutipleLevels.NumbersOfLevels;
            int nFirstNumber = m_mutipleLevels.FirstNumber;
            int nDigits = m_mutipleLevels.NumberOfDigits;
            int repeatCount = 0;
            bool allGood = true;
            Dictionary<ProjectWizardLevel, bool> levels = new Dictionary<ProjectWizardLevel, bool>();
            // Builds every candidate first, stepping the elevation by LevelHeight and the number
            // by one. Example: bottom 0, height 3000, count 3 and first number 1 give rows at 0,
            // 3000 and 6000, named by AutoNaming(1), AutoNaming(2) and AutoNaming(3). Each name is
            // checked only against the existing rows, and the flag stored in levels records
            // whether it clashed.
            for (int i = 0; i < nCount; i++)
            {
                var levelName = m_mutipleLevels.AutoNaming(nFirstNumber);
                ProjectWizardLevel level = new ProjectWizardLevel(dFirstlevelOfElevation, levelName, SelectedElevationBase.Code, true);
                var isExists = ProjectWizardLevelUtility.DetectDuplicateName(levelName, m_listOfLevels);
                if (isExists)
                {
                    repeatCount++;
                }
                if (allGood && isExists)
                {
                    allGood = false;
                }
                levels.Add(level, isExists);
                dFirstlevelOfElevation += dHeight;
                nFirstNumber += 1;
            }

            // With no clash, every new row is added and the list is resorted.
            if (allGood)
            {
                foreach (var level in levels)
                {
                    m_listOfLevels.Add(level.Key);
                }
                ListOfLevels = new ObservableCollection<ProjectWizardLevel>(ListOfLevels.OrderByDescending(o => o.Elevation));
                OnPropertyChanged("ListOfLevels");
            }
            else
            {
                // With clashes, the message reports how many there are. The user picks Yes to
                // replace the existing rows of the same names, No to add only the non-clashing
                // rows, or Cancel to add nothing.
                string msg = String.Format(NorroVanRes.UI_LevelsExist, repeatCount);
                string caption = NorroVanRes.UI_Warning_Title;
                DialogResult rst = System.Windows.Forms.MessageBox.Show(msg, caption, MessageBoxButtons.YesNoCancel);
                if (rst == DialogResult.No)
                {
                    foreach (var level in levels)
                    {
                        if (!level.Value)
                        {
                            m_listOfLevels.Add(level.Key);
                        }
                    }


                    ListOfLevels = new ObservableCollection<ProjectWizardLevel>(ListOfLevels.OrderByDescending(o => o.Elevation));
                    OnPropertyChanged("ListOfLevels");
                }
                else if (rst == DialogResult.Yes)
                {
                    // Replace branch. Clashing candidates first look up the first row holding the
                    // same name, which was flagged as existing during the scan above. Non-clashing
                    // candidates are added directly.
                    foreach (var level in levels)
                    {
                        if (level.Value)
                        {
                            string name = level.Key.Name;
                            int index = 0;
                            for (int i = 0; i < m_listOfLevels.Count; ++i)
                            {
                                if (m_listOfLevels[i].Name == name)
                                {
                                    index = i;
                                    break;
                                }
                            }
                            // The existing row with the same name is removed before the new row is
                            // added. If it is a project level, its id is queued for deletion.
                            if (m_listOfLevels[index].IsLevelInCurrProj && !ListOfRemovedLevelsElementId.Contains(m_listOfLevels[index].LevelElementId))
                            {
                                ListOfRemovedLevelsElementId.Add(m_listOfLevels[index].LevelElementId);
                            }
                            m_listOfLevels.RemoveAt(index);
                        }

                        m_listOfLevels.Add(level.Key);
                    }

                    ListOfLevels = new ObservableCollection<ProjectWizardLevel>(ListOfLevels.OrderByDescending(o => o.Elevation));
                    OnPropertyChanged("ListOfLevels");
                }
            }
            UpdateBtnStatus();
        }

        /// <summary>
        /// Hands the linked-model import to LinkInstanceFactory. It passes m_doc, the owner window,
        /// Modified for ordering, and a callback that runs IsCheckRepeatLevel on the chosen levels.
        /// </summary>
        private void CopyFromLinkedModel(object obj)
        {
            List<ProjectWizardLevel> listOfLevelsfromRvt = LinkInstanceFactory.GetLinkInstanceData<ProjectWizardLevel>(m_doc, obj as Window, Modified, data => IsCheckRepeatLevel(ref data));
               
            
        }

        /// <summary>
        /// Returns the incoming levels whose names already belong to a local row, keyed by name.
        /// Names must be unique in both lists, because ToDictionary and Add throw an
        /// ArgumentException on a repeated name.
        /// </summary>
        private Dictionary<string, ProjectWizardLevel> GetRepeatLevels(ref List<ProjectWizardLevel> listOfLevels)
        {
            Dictionary<string, ProjectWizardLevel> localLevels = m_listOfLevels.ToDictionary(x => x.Name);
            Dictionary<string, ProjectWizardLevel> repeatLinkedLevels = new Dictionary<string, ProjectWizardLevel>();
            foreach (var level in listOfLevels)
            {
                if (localLevels.ContainsKey(level.Name))
                {
                    repeatLinkedLevels.Add(level.Name, level);
                }
            }

            return repeatLinkedLevels;
        }

        /// <summary>
        /// Returns a new list of the given levels, highest elevation first. The input list is not
        /// modified.
        /// </summary>
        public List<ProjectWizardLevel> Modified(List<ProjectWizardLevel> datas)
        {
            List<ProjectWizardLevel> levels = new List<ProjectWizardLevel>(datas.OrderByDescending(o => o.Elevation));

            return levels;
        }

        /// <summary>
        /// Moves linked levels into this project's elevation terms, asks the user to accept any
        /// shift, resolves name clashes and merges the levels. It returns false for an empty list,
        /// a rejected shift or a cancelled clash prompt, and true once the levels are merged. All
        /// levels are treated as coming from the link of the first one.
        /// </summary>
        private bool IsCheckRepeatLevel(ref List<ProjectWizardLevel> listOfLevels)
        {
            ProjectWizardLevel firstLevel = listOfLevels.FirstOrDefault();
            if (null == firstLevel)
            {
                return false;
            }
            Document docLinked = firstLevel.LinkDoc;
            RevitLinkInstance linkInstance = firstLevel.LinkInstance;
            Transform trsfm = linkInstance.GetTransform();
            BasePoint linkedBasePoint = null;
            BasePoint linkedSurveyPoint = null;
            BasePoint localBasePoint = null;
            BasePoint localSurveyPoint = null;
            bool isChanged = false;
            var xyzInternal = RevitCommon.InternalOriginSharedPosition(m_doc);
            var xyzInternalLinked = RevitCommon.InternalOriginSharedPosition(docLinked);
            // The recalculation runs only when both documents yield a base point and a survey
            // point. Otherwise elevations stay as given and no shift is reported.
            if (DocumentExtension.FilterBasePoint(m_doc, out localBasePoint, out localSurveyPoint) && DocumentExtension.FilterBasePoint(docLinked, out linkedBasePoint, out linkedSurveyPoint))
            {
                // revit xyz unit is ft 
                XYZ linkedBasePosotion = RevitCommon.BasePointSharedPosition(localSurveyPoint);
                XYZ linkedSurveyPosition = RevitCommon.BasePointSharedPosition(linkedSurveyPoint);
                XYZ linkedBasePositionOriginal = RevitCommon.BasePointSharedPositionEx(linkedSurveyPoint);
                XYZ linkedBasePoisitonBasedOnLocal = trsfm.OfPoint(linkedBasePositionOriginal);
                // Per level, in millimetres (feet × 304.8): subtract the linked survey point's
                // shared Z if the level's base Code is 1; add the link-transformed Z from
                // BasePointSharedPositionEx; subtract linkedBasePosotion's Z; add
                // m_dProjectBaseElevation if the selected base Code is 1; add the host-minus-link
                // difference of the internal origins' shared Z. Example: if only the last term is
                // non-zero and the origins differ by 1 ft, 3000 becomes 3304.8.
                foreach (var level in listOfLevels)
                {
                    double newElevation = level.Elevation;
                    if (1 == level.ElevationBaseCode)
                    {
                        newElevation -= linkedSurveyPosition.Z * 304.8;
                    }
                    newElevation += linkedBasePoisitonBasedOnLocal.Z * 304.8;
                    newElevation -= linkedBasePosotion.Z * 304.8;

                    if (1 == SelectedElevationBase.Code)
                    {
                        newElevation += m_dProjectBaseElevation;
                    }

                    newElevation += (xyzInternal.Z - xyzInternalLinked.Z) * 304.8;
                    level.ElevationBaseCode = SelectedElevationBase.Code;
                    // A change of more than 0.001 counts as a shift the user must confirm. The new
                    // value and the selected base Code are written to the level either way.
                    if (Math.Abs(level.Elevation - newElevation) > 0.001)
                    {
                        isChanged = true;
                    }
                    level.Elevation = newElevation;
                }
            }
            
            string caption = NorroVanRes.UI_Warning_Title;
            if (isChanged)
            {
                string msg = NorroVanRes.UI_Warning_CoordinateValueChange;
                DialogResult rst = System.Windows.Forms.MessageBox.Show(msg, caption, MessageBoxButtons.YesNo);
                if (DialogResult.Yes != rst)
                {
                    return false;
                }
            }

            // Yes overwrites the matching local rows, No keeps them and drops the clashing linked
            // levels, and Cancel merges nothing. UpdateLevels is called with isTips false because
            // the question has already been asked here.
            Dictionary<string, ProjectWizardLevel> repeatLinkedLevels = GetRepeatLevels(ref listOfLevels);
            if (repeatLinkedLevels.Count > 0)
            {
                string msg = String.Format(NorroVanRes.UI_LevelsExist, repeatLinkedLevels.Count);

                DialogResult rst = System.Windows.Forms.MessageBox.Show(msg, caption, MessageBoxButtons.YesNoCancel);
                if (rst == DialogResult.Yes || rst == DialogResult.No)
                {
                    bool bCover = (rst == DialogResult.Yes);
                    UpdateLevels(ref listOfLevels, bCover, false);

                    return true;
                }
            }
            else
            {
                UpdateLevels(ref listOfLevels, false, false);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Merges incoming levels into the list. Levels with clashing names either overwrite the
        /// local row's fields (isRepeatCover) or are dropped; the rest are appended by
        /// AddLevelsByReload, and scope boxes are then checked. With isTips true the clash prompt
        /// is shown here, and Cancel leaves the list untouched. listOfLevels is passed by ref and
        /// is replaced by the non-clashing subset for the caller.
        /// </summary>
        private void UpdateLevels(ref List<ProjectWizardLevel> listOfLevels, bool isRepeatCover = false, bool isTips = true)
        {
            if (null == listOfLevels)
            {
                return;
            }
             // localLevels holds the same row objects as m_listOfLevels, so overwriting fields
             // below edits the live rows. dicLevelIds maps each name to its index and throws on a
             // repeated local name.
             List<ProjectWizardLevel> localLevels = m_listOfLevels.ToList();
            // update localLevels' member value
            Dictionary<string, int> dicLevelIds = new Dictionary<string, int>();
            int index = 0;
            foreach (var level in localLevels)
            {
                dicLevelIds.Add(level.Name, index++);
            }

            Dictionary<string, ProjectWizardLevel> repeatLinkedLevels = GetRepeatLevels(ref listOfLevels);

            int count = 0;
            if (repeatLinkedLevels.Count > 0)
            {
                if (isTips)
                {
                    string caption = NorroVanRes.UI_Warning_Title;
                    string msg = String.Format(NorroVanRes.UI_LevelsExist, repeatLinkedLevels.Count);

                    DialogResult rst = System.Windows.Forms.MessageBox.Show(msg, caption, MessageBoxButtons.YesNoCancel);
                    if (rst == DialogResult.Yes)
                    {
                        isRepeatCover = true;
                    }
                    else if (rst == DialogResult.Cancel)
                    {
                        return;
                    }
                }
                if (isRepeatCover)
                {
                    // An overwrite keeps the local row and its name but takes the linked level's
                    // values. The row's old element id is queued for deletion before it is
                    // replaced with the linked level's id. Example: with local rows [A, B] and
                    // incoming [B, C], row B takes linked B's data, its old id is queued, and C is
                    // appended afterwards.
                    foreach (var level in repeatLinkedLevels)
                    {
                        int nLocalIndex = dicLevelIds[level.Key];
                        localLevels[nLocalIndex].IsEnable = level.Value.IsEnable;
                        localLevels[nLocalIndex].Elevation = level.Value.Elevation;
                        localLevels[nLocalIndex].Storey = level.Value.Storey;
                        localLevels[nLocalIndex].IsLevelInCurrProj = level.Value.IsLevelInCurrProj;
                        localLevels[nLocalIndex].LinkInstance = level.Value.LinkInstance;
                        localLevels[nLocalIndex].SetScopeBox(level.Value.ScopeBox);
                        ElementId id = localLevels[nLocalIndex].LevelElementId;
                        if (!ListOfRemovedLevelsElementId.Contains(id))
                        {
                            ListOfRemovedLevelsElementId.Add(id);
                        }
                        localLevels[nLocalIndex].LevelElementId = level.Value.LevelElementId;
                        ++count;
                    }
                    ListOfLevels = new ObservableCollection<ProjectWizardLevel>(localLevels.OrderByDescending(o => o.Elevation));
                    UpdateBtnStatus();
                }

                // Clashing levels are removed from the incoming list in both outcomes, so only new
                // names get appended.
                listOfLevels = listOfLevels.FindAll(x => !repeatLinkedLevels.ContainsKey(x.Name));
            }

            AddLevelsByReload(listOfLevels);
            CheckComboxValue();
        }

        /// <summary>
        /// Any row whose scope box name is not in the current scope-box list is reset to the first
        /// entry, the one InitScopeBox builds from ScopeBoxInfo.Create(null). Nothing happens when
        /// the list is empty.
        /// </summary>
        private void CheckComboxValue()
        {
            if (m_lstScopeBox.Count>0)
            {
                ScopeBoxInfo itemDefault = m_lstScopeBox.First();
                foreach (ProjectWizardLevel levelInfo in m_listOfLevels)
                {
                    List<ScopeBoxInfo> items = m_lstScopeBox.Where(m => m.Name == levelInfo.ScopeBox?.Name).ToList();
                    if (null == items || items.Count < 1)
                    {
                        levelInfo.ScopeBox = itemDefault;
                    }
                }
            }

        }

        /// <summary>
        /// Appends the levels and resorts. It then drops queued deletion ids that a project-level
        /// row still points to, so a level that reappears in the list is not deleted on apply.
        /// </summary>
        private void AddLevelsByReload(List<ProjectWizardLevel> levels)
        {
            List<ProjectWizardLevel> locales = m_listOfLevels.ToList();
            locales.AddRange(levels);
            ListOfLevels = new ObservableCollection<ProjectWizardLevel>(locales.OrderByDescending(o => o.Elevation));
           

            // remove from m_lisOfRemovedLevelsElementId
            ListOfRemovedLevelsElementId?.RemoveAll(id => UpdateRemoveList(id));
            UpdateBtnStatus();
        }

        /// <summary>
        /// True when some row is a project level holding this element id. It serves as the
        /// RemoveAll predicate in AddLevelsByReload.
        /// </summary>
        private bool UpdateRemoveList(ElementId elementId)
        {
            bool isDone = m_listOfLevels.ToList().Exists(x => x.IsLevelInCurrProj && x.LevelElementId == elementId);

            return isDone;
        }

        /// <summary>
        /// Wraps every Level element of the document in a row, then sets up the elevation bases
        /// from those rows. The rows come back in the collector's order.
        /// </summary>
        private List<ProjectWizardLevel> FilterLevelList()
        {
            List<ProjectWizardLevel> listOfLevells = new List<ProjectWizardLevel>();

            FilteredElementCollector levelCollector = new FilteredElementCollector(m_doc).OfCategory(BuiltInCategory.OST_Levels).OfClass(typeof(Level));
            foreach (Element element in levelCollector.ToElements())
            {
                ElementId elementId = element.Id;
                ProjectWizardLevel levelInfo = new ProjectWizardLevel(m_doc, elementId, true);

                listOfLevells.Add(levelInfo);
            }

            InitElevationBase(listOfLevells);
           

            return listOfLevells;
        }

        /// <summary>
        /// Row callback: copies the edited row's scope box to every selected row, so one edit
        /// applies to a whole multi-selection.
        /// </summary>
        private void UpdateMultiScopeBox(ProjectWizardLevel levelInfo)
        {
            foreach (var item in SelectedItems)
            {
                ProjectWizardLevel level = item as ProjectWizardLevel;
                if (null != level)
                {
                    level.SetScopeBox(levelInfo.ScopeBox);
                }
            }
        }
        /// <summary>
        /// Row callback: sets Storey on every selected row to the checked state.
        /// </summary>
        private void UpdateMultiBuildCheck(bool bChecked)
        {
            foreach (var item in SelectedItems)
            {
                ProjectWizardLevel level = item as ProjectWizardLevel;
                if (null != level)
                {
                    level.Storey = bChecked;
                }
            }
        }

        /// <summary>
        /// Rebuilds the scope-box choices: first an entry from ScopeBoxInfo.Create(null), then one
        /// per scope box element (OST_VolumeOfInterest) with its name and id.
        /// </summary>
        private void InitScopeBox()
        {
            m_lstScopeBox = new ObservableCollection<ScopeBoxInfo>() { ScopeBoxInfo.Create(null) };
            IList<Element> scopeBoxes = new FilteredElementCollector(m_doc).OfCategory(BuiltInCategory.OST_VolumeOfInterest).ToElements();
            foreach (Element e in scopeBoxes)
            {
                ScopeBoxInfo info = new ScopeBoxInfo()
                {
                    Name = e.Name,
                    Id = e.Id,
                };
                m_lstScopeBox.Add(info);
            }
            OnPropertyChanged("ListScopeBox");
        }

        /// <summary>
        /// Lists the document's base points as ElevationBase items sorted by Code and records the
        /// BaseElevation of the Code 0 item as m_dProjectBaseElevation. It picks the starting base
        /// as Code 0 if any level uses it, else a code found among the levels, else the first
        /// listed base. Example: levels using only Code 1 select the Code 1 item. The pick is
        /// stored as m_initElevationBase for UpdateBtnStatus.
        /// </summary>
        private void InitElevationBase(List<ProjectWizardLevel>lstLevels) 
        {
            IList<Element> elmBasePoints = new FilteredElementCollector(m_doc).OfClass(typeof(BasePoint)).ToElements();
            List<ElevationBase> lstBasePoint = new List<ElevationBase>();
            foreach (BasePoint p in elmBasePoints)
            {
                ElevationBase baseItem = new ElevationBase(p);
                if (baseItem.Code == 0) 
                {
                    m_dProjectBaseElevation = baseItem.BaseElevation;
                }
                lstBasePoint.Add(baseItem);
            }
            lstBasePoint = lstBasePoint.OrderBy(m => m.Code).ToList();
            m_lstElevationBase.Clear();
            lstBasePoint.ForEach(m => { m_lstElevationBase.Add(m); }); 


            HashSet<int> elevationBases = new HashSet<int>();
            foreach (var level in lstLevels)
            {
                elevationBases.Add(level.ElevationBaseCode);
            }
            int defaultElevationBase = 0;
            if (elevationBases.Contains(0))
            {
                defaultElevationBase = 0;
            }
            else if (elevationBases.Count > 0)
            {
                defaultElevationBase = elevationBases.First();
            }
            foreach (ElevationBase b in m_lstElevationBase)
            {
                if (b.Code == defaultElevationBase)
                {
                    // Setting the property also reapplies the base to every row in m_listOfLevels.
                    // During InitData that list is still empty at this point.
                    SelectedElevationBase = b;
                    break;
                }
            }
            if (null == SelectedElevationBase)
            {
                SelectedElevationBase = m_lstElevationBase.FirstOrDefault();
            }
            m_initElevationBase = SelectedElevationBase;
        }

        /// <summary>
        /// Returns the LevelType that sorts first by name, or InvalidElementId when the document
        /// has none. New and copied levels are switched to this type on apply.
        /// </summary>
        private ElementId GetDefaultLevelType()
        {
            ElementId defaultTypeId = ElementId.InvalidElementId;
            IList<Element> elmLevelTypes = new FilteredElementCollector(m_doc).OfClass(typeof(LevelType)).ToElements();
            var levelTypes = elmLevelTypes.OrderBy(m => m.Name);
            if (levelTypes.Count() > 0) 
            {
                defaultTypeId = levelTypes.First().Id;
            }
            return defaultTypeId;
        }

        /// <summary>
        /// Walks the floor plans and stops at the first whose sub-discipline is non-empty and that
        /// has a generating level. If none qualifies, it returns the value from the last floor plan
        /// seen, or an empty string when there are none.
        /// </summary>
        private String GetDefaultSubDiscipline()
        {
            string subDiscipline = string.Empty;
            IEnumerable<ViewPlan> viewPlans = new FilteredElementCollector(m_doc).OfClass(typeof(ViewPlan)).ToElements().OfType<ViewPlan>();
            foreach (var item in viewPlans)
            {
                if (ViewType.FloorPlan == item.ViewType)
                {
                    subDiscipline = item.GetSubDiscipline();
                    if (!string.IsNullOrEmpty(subDiscipline) && null != item.GenLevel)
                    {
                        break;
                    }

                }
            }
            return subDiscipline;
        }

        /// <summary>
        /// Returns the first ViewFamilyType of the floor-plan family, or InvalidElementId, which
        /// makes ApplyLevels skip plan view creation.
        /// </summary>
        private ElementId FilterViewFamilyTypeId()
        {
            ElementId viewFamilyTypeId = ElementId.InvalidElementId;
            FilteredElementCollector collector = new FilteredElementCollector(m_doc);
            List<Element> elmViewFamilyTypes = collector.OfClass(typeof(ViewFamilyType)).ToList();
            foreach (var elm in elmViewFamilyTypes)
            {
                if (elm is ViewFamilyType typeInfo && ViewFamily.FloorPlan == typeInfo.ViewFamily)
                {
                    viewFamilyTypeId = elm.Id;
                    break;
                }
            }
            return viewFamilyTypeId;
        }

        /// <summary>
        /// Returns the first non-template elevation view of the document, or null. ApplyLevels
        /// switches to it when the active view's level is about to be deleted.
        /// </summary>
        private View GetDefaultElevationView()
        {
            View view = null;
            List<ViewSection> viewSections = UIDoc.Document.GetElements<ViewSection>(BuiltInCategory.OST_Elev, false);
            foreach (var element in viewSections)
            {
                if (!element.IsTemplate && element.ViewType == ViewType.Elevation)
                {
                    view = element;
                    break;
                }
            }

            return view;
        }

        /// <summary>
        /// Creates a floor plan for the level with the given view family type and sets its
        /// VIEW_SUB_DISCIPLINE parameter, when present, to InvalidElementId. It must run inside an
        /// open transaction, as every caller here does.
        /// </summary>
        public void CreateDefaultViewPlan(ElementId viewFamilyTypeId, ElementId levelId, string subDiscipline)
        {

            ViewPlan viewPlan = ViewPlan.Create(m_doc, viewFamilyTypeId, levelId);
            Parameter para = viewPlan.get_Parameter(BuiltInParameter.VIEW_SUB_DISCIPLINE);
            if (null != para)
            {
                para.Set(ElementId.InvalidElementId);
            }
        }

        /// <summary>
        /// Deletes the given level ids. When exactly one id is given, a new level at elevation 0 is
        /// created first and deleted together with it. Any other count is passed to Delete as it
        /// is.
        /// </summary>
        private void DeleteLevelEx(List<ElementId> lstLevel)
        {
            int nCount = lstLevel.Count();
            if (1 == nCount)
            {
                Level level = Level.Create(m_doc, 0.0);
                lstLevel.Add(level.Id);
                m_doc.Delete(lstLevel);
            }
            else
            {
                m_doc.Delete(lstLevel);
            }



        }

        /// <summary>
        /// Writes the list to the document. It asks before deleting any queued level that still
        /// exists, then runs the work through ExternalEventHelper.Invoke inside a transaction
        /// group. One transaction deletes queued levels and copies levels from links; a second
        /// updates or creates a level for every row. On success the group is assimilated and the
        /// page reloads with a new snapshot; otherwise the group is rolled back and the rows are
        /// restored from a backup.
        /// </summary>
        private void ApplyLevels()
        {
            List<ElementId> list = new List<ElementId>();

            // Only queued ids that still exist as levels count toward the confirmation. Ids of
            // levels that are already gone are ignored.
            FilteredElementCollector levelCollector = new FilteredElementCollector(m_doc);
            levelCollector = levelCollector.OfClass(typeof(Level));

            foreach (Element element in levelCollector)
            {
                ElementId elementId = element.Id;
                if (ListOfRemovedLevelsElementId.Contains(elementId))
                {
                    Element tobedel = Doc.GetElement(elementId);
                    list.Add(elementId);
                }
            }

            if (0 < list.Count)
            {
                string msg = NorroVanRes.UI_Warning_LevelDelete;
                string caption = NorroVanRes.UI_Warning_Title;
                if (DialogResult.Yes != MessageBox.Show(msg, caption, MessageBoxButtons.YesNo))
                {
                    return;
                }
            }
            RevitRubberPick.SendESC();
            RevitRubberPick.SendESC();
            ExternalEventHelper.Invoke(m =>
            {
                UIDocument uIDocument = m.ActiveUIDocument;
                Autodesk.Revit.DB.Document doc0 = uIDocument.Document;
                // Maps scope box names to ids. On a repeated name, the first element wins.
                Dictionary<string, ElementId> dicViewNames = new Dictionary<string, ElementId>();
                IList<Element> collectorView = new FilteredElementCollector(uIDocument.Document).OfCategory(BuiltInCategory.OST_VolumeOfInterest).ToElements();
                foreach (Element elem in collectorView)
                {
                    if (!dicViewNames.ContainsKey(elem.Name))
                    {
                        dicViewNames.Add(elem.Name, elem.Id);
                    }
                }
                // Copies every row with the copy constructor before any change is made, so the
                // list can be put back if the group rolls back.
                List<ProjectWizardLevel> listofLevelsBak = new List<ProjectWizardLevel>();
                foreach (ProjectWizardLevel levelInfo in m_listOfLevels)
                {
                    listofLevelsBak.Add(new ProjectWizardLevel(levelInfo));
                }
                using (TransactionGroup tg = new TransactionGroup(doc0))
                {
                    try
                    {
                        List<ElementId> listOfRemoveLevelElementId = new List<ElementId>();
                        FilteredElementCollector levelCollectorInDoc = new FilteredElementCollector(m_doc);
                        levelCollectorInDoc = levelCollectorInDoc.OfClass(typeof(Level));

                        // The deletion set is built again here, from the document as it is when
                        // the event runs.
                        foreach (Element element in levelCollectorInDoc)
                        {
                            ElementId elementId = element.Id;
                            if (ListOfRemovedLevelsElementId.Contains(elementId))
                            {
                                Element tobedel = Doc.GetElement(elementId);
                                listOfRemoveLevelElementId.Add(elementId);
                            }
                        }

                        tg.Start();
                        ElementId activeLevelId = ElementId.InvalidElementId;
                        if (null != UIDoc.ActiveView)
                        {
                            Level level = UIDoc.ActiveView.GenLevel;
                            if (null != level)
                            {
                                activeLevelId = level.Id;
                            }
                        }
                        // If the active view is generated by a level being deleted, the active
                        // view moves to an elevation view first. When no elevation view exists,
                        // the active view is left as it is.
                        if (listOfRemoveLevelElementId.Contains(activeLevelId))
                        {
                            View activeView = GetDefaultElevationView();
                            if (null != activeView)
                            {
                                uIDocument.ActiveView = activeView;
                            }
                        }


                        Level lastCopiedLevel = null;

                        ElementId defaultTypeId = GetDefaultLevelType();
                        ElementId viewFamilyTypeId = FilterViewFamilyTypeId();
                        string subDiscipline = GetDefaultSubDiscipline();
                        using (Transaction trans = new Transaction(doc0, "Copy Linked Model"))
                        {
                            try
                            {
                                FailureHandlingOptions failureHandlingOptions = trans.GetFailureHandlingOptions();
                                // Failures raised during this transaction go through
                                // AdminToolsFailuresPreProcessor.
                                failureHandlingOptions.SetFailuresPreprocessor(new AdminToolsFailuresPreProcessor());
                                trans.SetFailureHandlingOptions(failureHandlingOptions);
                                trans.Start();
                                DeleteLevelEx(listOfRemoveLevelElementId);

                                // Copies each row that has a LinkInstance from its link document,
                                // using the link's transform. The copy takes the row's name, its
                                // pin state (Pinned = !IsEnable), its storey flag, the default
                                // level type and an elevation converted from millimetres to feet
                                // (3000 / 304.8 ≈ 9.843). The row is then marked as a project
                                // level with the new id, so the second transaction treats it as
                                // existing.
                                foreach (var item in m_listOfLevels)
                                {
                                    if (null != item.LinkInstance)
                                    {
                                        Document docLinked = item.LinkInstance.GetLinkDocument();
                                        Transform trsfm = item.LinkInstance.GetTransform();
                                        CopyPasteOptions pasteOption = new CopyPasteOptions();
                                        pasteOption.SetDuplicateTypeNamesHandler(new CopyEventHandler());
                                        List<ElementId> ret = ElementTransformUtils.CopyElements(docLinked, new List<ElementId> { item.LevelElementId }, m_doc, trsfm, pasteOption).ToList();
                                        Element lvlele = m_doc.GetElement(ret.FirstOrDefault());
                                        Level lvl = lvlele as Level;
                                        item.LevelElementId = lvl.Id;
                                        item.IsLevelInCurrProj = true;
                                        lvl.Name = item.Name;

                                        lvl.Pinned = !item.IsEnable;
                                        Parameter para = lvl.get_Parameter(BuiltInParameter.LEVEL_IS_BUILDING_STORY);
                                        if (null != para)
                                        {
                                            para.Set(Convert.ToInt32(item.Storey));
                                        }
                                        Parameter para1 = lvlele.get_Parameter(BuiltInParameter.MODELGROUP_NAME);
                                        if (null != para1)
                                        {
                                            para1.Set(ElementId.InvalidElementId);
                                        }
                                        lvl.ChangeTypeId(defaultTypeId);
                                        LevelType lt = m_doc.GetElement(defaultTypeId) as LevelType;
                                        SetElevationBase(lt, SelectedElevationBase.Code);
                                        lvl.Elevation = (item.Elevation / 304.8);
                                        ScopeBoxData.SetScopeBox(lvl, item.ScopeBox, dicViewNames);
                                        if (viewFamilyTypeId != ElementId.InvalidElementId && ElementId.InvalidElementId == lvl.FindAssociatedPlanViewId())
                                        {
                                            CreateDefaultViewPlan(viewFamilyTypeId, lvl.Id, subDiscipline);
                                        }
                                        if (null == lastCopiedLevel)
                                        {
                                            lastCopiedLevel = lvl;
                                        }

                                    }
                                }



                                trans.Commit();
                            }
                            catch (System.Exception)
                            {
                                if (trans.HasStarted())
                                {
                                    trans.RollBack();
                                }
                                throw;
                            }



                        }
                        bool commitOk = false;
                        using (Transaction trans = new Transaction(doc0, "Create Modify and Remove Levels"))
                        {
                            try
                            {
                                trans.Start();

                                // Updates rows whose id names an existing project level: type
                                // elevation base, name and elevation only when they differ, pin
                                // state, storey, scope box, and a plan view if one is missing.
                                // Every other row gets a new level.
                                foreach (var item in m_listOfLevels)
                                {
                                    double dDestinationElevation = (item.Elevation / 304.8);
                                    if (item.LevelElementId != null && item.IsLevelInCurrProj && m_doc.GetElement(item.LevelElementId) != null)
                                    {
                                        //modify the level name and elevation
                                        Level level = m_doc.GetElement(item.LevelElementId) as Level;
                                        LevelType lt = m_doc.GetElement(level.GetTypeId()) as LevelType;
                                        // The elevation base is a type parameter, so setting it
                                        // affects every level of that type.
                                        SetElevationBase(lt, SelectedElevationBase.Code);
                                        if (level.Name != item.Name)
                                        {
                                            level.Name = item.Name;
                                        }

                                        if (!DocumentExtension.IsEqualEx(level.Elevation, dDestinationElevation))
                                        {
                                            level.Elevation = dDestinationElevation;
                                        }
                                        level.Pinned = !item.IsEnable;
                                        Parameter para = level.get_Parameter(BuiltInParameter.LEVEL_IS_BUILDING_STORY);
                                        para.Set(Convert.ToInt32(item.Storey));
                                        ScopeBoxData.SetScopeBox(level, item.ScopeBox, dicViewNames);
                                        if (viewFamilyTypeId != ElementId.InvalidElementId && ElementId.InvalidElementId == level.FindAssociatedPlanViewId())
                                        {
                                            CreateDefaultViewPlan(viewFamilyTypeId, level.Id, subDiscipline);
                                        }

                                    }
                                    else
                                    {
                                        Level destinationLituralLevel = null;
                                        // Sources for a new level: a row from a link is copied
                                        // from the link; otherwise the nearest project level found
                                        // by SearchForCopySource is copied in place, or a level is
                                        // created at the target elevation when there is none.
                                        if (null != item.LinkInstance)
                                        {
                                            Document docLinked = item.LinkInstance.GetLinkDocument();
                                            Transform trsfm = item.LinkInstance.GetTransform();
                                            CopyPasteOptions pasteOption = new CopyPasteOptions();
                                            pasteOption.SetDuplicateTypeNamesHandler(new CopyEventHandler());
                                            List<ElementId> ret = ElementTransformUtils.CopyElements(docLinked, new List<ElementId> { item.LevelElementId }, m_doc, trsfm, pasteOption).ToList();
                                            Element lvlele = m_doc.GetElement(ret.FirstOrDefault());
                                            destinationLituralLevel = lvlele as Level;
                                        }
                                        else
                                        {
                                            ElementId levelElementId = SearchForCopySource(item);
                                            if (null == levelElementId)
                                            {
                                                destinationLituralLevel = Level.Create(m_doc, dDestinationElevation);
                                            }
                                            else
                                            {
                                                ICollection<ElementId> ret = ElementTransformUtils.CopyElement(m_doc, levelElementId, new XYZ(0, 0, 0));
                                                Element lvlele = m_doc.GetElement(ret.FirstOrDefault());
                                                destinationLituralLevel = lvlele as Level;
                                            }

                                        }
                                        item.LevelElementId = destinationLituralLevel.Id;
                                        item.IsLevelInCurrProj = true;

                                        destinationLituralLevel.Name = item.Name;
                                        destinationLituralLevel.Pinned = !item.IsEnable;
                                        destinationLituralLevel.ChangeTypeId(defaultTypeId);

                                        LevelType lt = m_doc.GetElement(defaultTypeId) as LevelType;
                                        SetElevationBase(lt, SelectedElevationBase.Code);

                                        destinationLituralLevel.Elevation = dDestinationElevation;
                                        Parameter para = destinationLituralLevel.get_Parameter(BuiltInParameter.LEVEL_IS_BUILDING_STORY);
                                        para.Set(Convert.ToInt32(item.Storey));
                                        ScopeBoxData.SetScopeBox(destinationLituralLevel, item.ScopeBox, dicViewNames);
                                        if (viewFamilyTypeId != ElementId.InvalidElementId && ElementId.InvalidElementId == destinationLituralLevel.FindAssociatedPlanViewId())
                                        {
                                            CreateDefaultViewPlan(viewFamilyTypeId, destinationLituralLevel.Id, subDiscipline);
                                        }

                                    }
                                }

                                // After a commit the page reloads from the document and takes a
                                // new snapshot, which turns Apply and Cancel off.
                                commitOk = trans.Commit() == TransactionStatus.Committed;
                                if (commitOk)
                                {
                                    InitData();
                                    RecordInitMembers();
                                }


                            }
                            catch (System.Exception ex)
                            {
                                if (trans.HasStarted())
                                {
                                    trans.RollBack();
                                }
                                InitData();
                                string msg = NorroVanRes.UI_Apply_Failed + "\r\n" + ex.Message;
                                if (1 == listOfRemoveLevelElementId.Count)
                                {
                                    msg = NorroVanRes.UI_Apply_Failed + "\r\n" + NorroVanRes.UI_LevelsApply_Failed;
                                }
                                string caption = NorroVanRes.UI_Warning_Title;
                                System.Windows.Forms.MessageBox.Show(msg, caption, MessageBoxButtons.OK);


                            }



                        }
                        if (commitOk)
                        {
                            // Assimilate merges both transactions into a single undo step.
                            tg.Assimilate();
                        }
                        else
                        {
                            tg.RollBack();
                            // Rolling back the group also undoes the first transaction, and the
                            // rows go back to the backup taken before it ran.
                            ListOfLevels = new ObservableCollection<ProjectWizardLevel>(listofLevelsBak);
                        }

                    }
                    catch (Exception ex0)
                    {
                        if (tg.HasStarted())
                        {
                            tg.RollBack();
                            ListOfLevels = new ObservableCollection<ProjectWizardLevel>(listofLevelsBak);
                        }

                    }

                }


            }, "");

        }

        /// <summary>
        /// Finds a project level to copy for a new row. It scans from the row's index towards the
        /// end of the list, then back towards the start, and returns the first row whose id is an
        /// existing project level. It returns null when the list is empty or nothing qualifies.
        /// With rows sorted highest first, the forward scan finds the nearest level below.
        /// </summary>
        private ElementId SearchForCopySource(ProjectWizardLevel level)
        {
            ElementId elementId = null;
            if (null == m_listOfLevels || 0 == m_listOfLevels.Count())
            {
                return null;
            }

            int index = m_listOfLevels.IndexOf(level);
            int n = m_listOfLevels.Count;
            for (int i = index; i < n; ++i)
            {
                if (null != m_listOfLevels[i].LevelElementId && m_listOfLevels[i].IsLevelInCurrProj)
                {
                    Element element = m_doc.GetElement(m_listOfLevels[i].LevelElementId);
                    if (null != element)
                    {
                        elementId = m_listOfLevels[i].LevelElementId;
                        return elementId;
                    }
                }
            }

            for (int i = index; i > 0; --i)
            {
                if (null != m_listOfLevels[i].LevelElementId && m_listOfLevels[i].IsLevelInCurrProj)
                {
                    Element element = m_doc.GetElement(m_listOfLevels[i].LevelElementId);
                    if (null != element)
                    {
                        elementId = m_listOfLevels[i].LevelElementId;
                        return elementId;
                    }
                }
            }

            return elementId;

        }

        private void LevelsApply(object obj)
        {
            ApplyLevels();
        }

        /// <summary>
        /// Moves keyboard focus to the row at the grid's selected index. UpdateLayout runs first so
        /// that the row container exists; if it still does not, focus is left alone.
        /// </summary>
        private void HandleEnterKey(object obj)
        {
            DataGrid dataGrid = obj as DataGrid;
            if (dataGrid.SelectedItems.Count > 0)
            {
                //record current item id
                int origId = dataGrid.SelectedIndex;

                dataGrid.UpdateLayout();

                //get the data grid row which contains the cell
                DataGridRow row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(origId);

                //focus on the selected row
                if (null != row)
                {
                    FocusManager.SetFocusedElement(dataGrid, row);
                }
            }
        }

        /// <summary>
        /// Enter in the grid commits the current cell edit and moves focus to the next element.
        /// Marking the event handled keeps the DataGrid from applying its own Enter behaviour.
        /// </summary>
        public void OnRigidValuePressed(object sender, System.Windows.Input.KeyEventArgs e)
        {
            DataGrid grd = sender as DataGrid;
            UIElement uie = e.OriginalSource as UIElement;
            if (e.Key == Key.Enter && uie != null)
            {
                e.Handled = true;
                grd.CommitEdit(DataGridEditingUnit.Cell, true);
                uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Takes a new snapshot of the row list, has every row record its current values as its
        /// baseline, then refreshes the buttons.
        /// </summary>
        private void RecordInitMembers()
        {
            m_initListOfLevels = new List<ProjectWizardLevel>(m_listOfLevels);
            foreach (ProjectWizardLevel level in m_initListOfLevels)
            {
                level.recordInitMembers();
            }
            m_selectedElevationBase = SelectedElevationBase;
            UpdateBtnStatus();
        }
        /// <summary>
        /// Rebuilds the scope-box list, empties the deletion queue, puts back the snapshot rows and
        /// has each row return to its recorded values. The snapshot shares its row objects with
        /// earlier lists, so restoreLevel resets those objects in place.
        /// </summary>
        private void RestoreLevels()
        {
            InitScopeBox();
            ListOfRemovedLevelsElementId.Clear();
            ListOfLevels = new ObservableCollection<ProjectWizardLevel>(m_initListOfLevels);
            foreach (ProjectWizardLevel level in ListOfLevels)
            {
                level.restoreLevel();
            }

            OnPropertyChanged("ListOfLevels");
            UpdateBtnStatus();
            
        }

        /// <summary>
        /// Asks for confirmation before discarding edits. No keeps everything as it is.
        /// </summary>
        private void LevelsCancel(object obj)
        {
            string msg = NorroVanRes.UI_LevelsCancel;
            string caption = NorroVanRes.UI_Warning_Title;
            MessageBoxResult rst = System.Windows.MessageBox.Show(msg, caption, MessageBoxButton.YesNo);
            if (MessageBoxResult.Yes == rst)
            {
                RestoreLevels();
            }


        }

        /// <summary>
        /// Reloads the page from the document, dropping unsaved edits and the deletion queue.
        /// </summary>
        public override void Refresh(object param)
        {
            InitData();
        }

        /// <summary>
        /// Runs the same apply path as the Apply button.
        /// </summary>
        public override bool ApplyChanges(object param)
        {
            ApplyLevels();
            return false;
        }

        /// <summary>
        /// Returns to the snapshot and reports success.
        /// </summary>
        public override bool UndoChanges(object param)
        {
            RestoreLevels();
            return true;
        }

		/// <summary>
		/// Rebuilds all state from UIDoc.Document: a fresh row list, a fresh batch-create model, an
		/// empty deletion queue, the scope boxes, the elevation bases, and one row per level sorted
		/// highest first. The snapshot is taken from the loaded rows.
		/// </summary>
		public override void InitData()
		{
            m_doc = UIDoc.Document;
            m_listOfLevels = new ObservableCollection<ProjectWizardLevel>();
            m_mutipleLevels = new ProjectWizardCreateLevelsM();
            ListOfRemovedLevelsElementId.Clear();
            InitScopeBox();
            HashSet<int> elevationBases = new HashSet<int>();
            List<ProjectWizardLevel> filterLevelList = FilterLevelList();
            foreach (ProjectWizardLevel level in filterLevelList)
            {
                m_listOfLevels.Add(level);
                elevationBases.Add(level.ElevationBaseCode);
            }

            // The base is applied here explicitly because FilterLevelList selects it while
            // m_listOfLevels is still empty, so the property setter reached no rows.
            foreach (ProjectWizardLevel level in filterLevelList)
            {
                level.SetElevationBase(SelectedElevationBase.Code,m_dProjectBaseElevation);
            }

            ListOfLevels = new ObservableCollection<ProjectWizardLevel>(ListOfLevels.OrderByDescending(o => o.Elevation));

            OnPropertyChanged("ListOfLevels");

            m_initListOfLevels = new List<ProjectWizardLevel>(m_listOfLevels);

            UpdateBtnStatus();
        }


      

        /// <summary>
        /// Dialog settings for batch creation, replaced with a new model on each InitData.
        /// </summary>
        public ProjectWizardCreateLevelsM MutipleLevels
        {
            get
            {
                return m_mutipleLevels;
            }
            set
            {
                m_mutipleLevels = value;
                OnPropertyChanged("MutipleLevels");
            }
        }

        public bool IsEnabled
        {
            get
            {
                return m_isEnabled;
            }
            set
            {
                m_isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Setting this replaces the collection object. Code that rebuilds the list in sorted order
        /// relies on the notification raised here to rebind the grid.
        /// </summary>
        public ObservableCollection<ProjectWizardLevel> ListOfLevels
        {
            get
            {
                return m_listOfLevels;
            }
            set
            {
                m_listOfLevels = value;
                OnPropertyChanged("ListOfLevels");
            }
        }

        public ObservableCollection<ScopeBoxInfo> ListScopeBox
        {
            get { return m_lstScopeBox; }
            set
            {
                m_lstScopeBox = value;
                OnPropertyChanged("ListScopeBox");
            }
        }

        /// <summary>
        /// Sets the elevation base on the level's type, so all levels sharing that type change
        /// together.
        /// </summary>
        public static void SetElevationBase(Level level, int iElevationBase)
        {
            if (null != level)
            {
                LevelType lt = level.Document.GetElement(level.GetTypeId()) as LevelType;
                SetElevationBase(lt, iElevationBase);
            }
        }
        /// <summary>
        /// Writes the base Code into the type's LEVEL_REL_ELEV_BEHAVIOR parameter, but only when
        /// the parameter exists and stores an integer. A null type or any other parameter is
        /// ignored. It must run inside a transaction.
        /// </summary>
        public static void SetElevationBase(LevelType levelType, int iElevationBase)
        {
            if (null != levelType)
            {
                Parameter para = levelType.get_Parameter(BuiltInParameter.LEVEL_REL_ELEV_BEHAVIOR);
                if (null != para && StorageType.Integer == para.StorageType)
                {
                    para.Set(iElevationBase);
                }
            }
        }

        /// <summary>
        /// Mirrors the grid selection in Revit by selecting the project levels of the selected
        /// rows, skipping rows without a valid project level id. The Revit selection is replaced
        /// only when it differs. Example: current {5} with rows {5, 7} is missing 7; current {5, 9}
        /// with rows {5} differs in count.
        /// </summary>
        private void HighLightSelectedLevel()
        {
            ICollection<ElementId> idsCurSel = UIDoc.Selection.GetElementIds();

            List<ElementId> listOfIdToBeHightlight = new List<ElementId>();
            bool bSelIssue = false;
            foreach (var item in m_selectedItems)
            {
                ProjectWizardLevel level = item as ProjectWizardLevel;
                if (null != level && level.IsLevelInCurrProj && null != level.LevelElementId && ElementId.InvalidElementId != level.LevelElementId)
                {
                    listOfIdToBeHightlight.Add(level.LevelElementId);
                    if (!idsCurSel.Contains(level.LevelElementId))
                    {
                        bSelIssue = true;
                    }
                }
            }
            if (bSelIssue || idsCurSel.Count != listOfIdToBeHightlight.Count)
            {
                UIDoc.Selection.SetElementIds(listOfIdToBeHightlight);
            }
        }

        /// <summary>
        /// The grid assigns the selection here. The setter syncs Revit's selection before
        /// notifying.
        /// </summary>
        public IList SelectedItems
        {
            get
            {
                return m_selectedItems;
            }
            set
            {
                m_selectedItems = value;
                HighLightSelectedLevel();
                OnPropertyChanged("SelectedItems");
            }
        }

        public ObservableCollection<ElevationBase> LstElevationBase
        {
            get 
            {
                return m_lstElevationBase;
            }
            set 
            {
                m_lstElevationBase = value;
                OnPropertyChanged("LstElevationBase");
            }
        }

        /// <summary>
        /// Changing the base re-expresses every row's elevation through the row's SetElevationBase,
        /// using the project base elevation, then refreshes the buttons. A null base skips both.
        /// </summary>
        public ElevationBase SelectedElevationBase
        {
            get { return m_selectedElevationBase; }
            set
            {
                m_selectedElevationBase = value;
                OnPropertyChanged("SelectedElevationBase");
                if (null != m_selectedElevationBase)
                {
                    foreach (ProjectWizardLevel level in m_listOfLevels)
                    {
                        level.SetElevationBase(m_selectedElevationBase.Code,m_dProjectBaseElevation);

                    }
                    UpdateBtnStatus();
                }
               
            }
        }
        #region Properties
        public RelayCommand DuplicateCmd { get; private set; }
      
        public RelayCommand RemoveCmd { get; private set; }
        public RelayCommand CreateLevelsCmd { get; private set; }
       
        public RelayCommand OnCopyFromLinkedModelCommand { get; private set; }
        
        public RelayCommand LevelsApplyCmd { get; private set; }
        
        public RelayCommand LevelsCancelCmd { get; private set; }
        public RelayCommand HandleEnterKeyCmd { get; private set; }

        /// <summary>
        /// OK button of the batch-create dialog. Closing it with DialogResult true is what lets
        /// CreateLevels continue. A new command object is returned on each read.
        /// </summary>
        public RelayCommand CreateLevelsOkCmd
        {
            get 
            {
                return new RelayCommand(
                    (param) =>
                    {
                        Window window = param as Window;
                        if (null != window)
                        {
                            window.DialogResult = true;
                        }
                    }
                );
            }
        }


        #endregion
        /// <summary>
        /// Created on first read and reused after that.
        /// </summary>
        private RelayCommand pinCommand;
        public RelayCommand PinCommand
        {
            get
            {
                if (null == pinCommand)
                {
                    pinCommand = new RelayCommand(
                        (param) =>
                        {
                            // The clicked row decides the new state for the whole selection: its
                            // IsEnable is inverted and written to every selected row, whether or
                            // not the clicked row is itself selected. Example: a clicked row with
                            // IsEnable true sets all selected rows to false, which becomes Pinned
                            // true on apply. A null parameter does nothing.
                            BaseData dataToPin = (BaseData)param;
                            if (null != dataToPin)
                            {
                                bool pinned = !dataToPin.IsEnable;
                                foreach (var item in SelectedItems)
                                {
                                    BaseData data = item as BaseData;
                                    if (null != data)
                                    {
                                       

                                        data.IsEnable = pinned;
                                    }
                                }
                                UpdateBtnStatus();
                            }
                        }
                    );
                }
                return pinCommand;
            }
        }
    }

}
