/*
 * Holds one row of a support stress-check list: a group of SHInstance objects with a display ID
 * and name, check, export and ignore flags, a picture and a result text, and a parent/child tree
 * in which a merged row (IsMergedInfo) stands over children that share one calculation. A merged
 * row rebuilds its ID, name and count from the children whose ignore flag matches its own. It
 * copies lengths, specifications and loads from a chosen lead child to the other children through
 * the history files, and it either folds the children's results into its own or pushes its own
 * down to them. The per-row SHStressCalculateVM is built lazily by InitSHCalculateVM, which must
 * run after UpdateCalResultAction and SyncPipeLineInfosToRecalAction are set, because it
 * subscribes them only then. The same file also holds a name-input dialog view model, a single
 * shared view model for the array-copy panel that posts an Escape key press to its owner window
 * when the user closes it, and a numeric range validation rule.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using BelviLix.Plugins.SH.UI.Views;
using BelviLixPluginsSHCommonData;
using BelviLixPluginsSHInteraction;
using BelviLixPluginsSHBusinessLogic;
using BelviLixPluginsSHBOMBusinessLogic;
using BelviLixPluginsSHStressUtil;
using System.Windows;
using BelviLixPluginsSHExportQPD;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Linq.Expressions;
using BelviLix.Plugins.SH.UI.Lang;
using MagiQpdSrv;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace BelviLix.Plugins.SH.UI.ViewModels
{
    /// <summary>
    /// The three result states (satisfied, not satisfied, none) are kept as the localized resource
    /// strings themselves, so every comparison below is a string comparison against rm; with a null
    /// resource manager all three texts are null and cannot be told apart.
    /// </summary>
    internal class SHCalculateInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so it is read once when the class is first used; a resource manager set in
        /// SHCommonSettings after that point is not seen by this field.
        /// </summary>
        private static System.Resources.ResourceManager rm = SHCommonSettings.SHResourceManager;

        /// <summary>
        /// Invoked with this row every time IsChecked or IsExported is assigned, even when the
        /// value does not change.
        /// </summary>
        public Action<SHCalculateInfo> UpdateButtonStatusAction { get; set; }

        /// <summary>
        /// Subscribed to the calculation view model's RecalUpdateCalResult only when
        /// InitSHCalculateVM first creates that view model, so assigning this property afterwards
        /// does not reach the event.
        /// </summary>
        public Action UpdateCalResultAction { get; set; } //用于控制再计算数据传递审核结果

        /// <summary>
        /// Same timing as UpdateCalResultAction: only the value present when InitSHCalculateVM
        /// builds the view model is subscribed.
        /// </summary>
        public Action SyncPipeLineInfosToRecalAction { get; set; } //用于控制应力计算，计算完成后复制计算数据

        public bool _showResult = false;
        private List<SHInstance> _groupSH = null;
        private bool _isChecked = false;
        private bool _isExported = false;
        private string _shID = null;
        private string _shName = null;
        /// <summary>
        /// Cache of the last picture built by SHLagendPic; it is replaced on each read that
        /// produces bytes and returned unchanged when none are produced.
        /// </summary>
        public BitmapImage _curImage = null;
        /// <summary>
        /// Written directly by ResetCalResult, unlike the CalResult setter, so changes made there
        /// raise no PropertyChanged.
        /// </summary>
        private string _calResult = null;

        private bool _isIgnored = false;

        private SHStressCalculateVM _shCalculateVM = null;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsPicked
        {
            get;
            set;
        } = true;//新增记录是否为用户所选的记录

        public bool IsFather
        {
            get;
            set;
        } = true;//新增记录是否为父结点

        /// <summary>
        /// ResetIDAndNameAndCountAndSupStat overwrites this with the number of children whose
        /// ignore flag equals the row's own; for example, three children with one ignored give 2 on
        /// a non-ignored parent.
        /// </summary>
        public int Count
        {
            get;
            set;
        } = 1; //新增记录号图文件符合该方案的数量：1代表单个，2代表合并；其他数字代表可以被合并

        /// <summary>
        /// Chooses, in the IsIgnored setter of a row with more than one child, whether the flag
        /// goes to the children or to this row itself.
        /// </summary>
        public bool MegredDataIsIgnoredCheck
        {
            get;
            set;
        } = true;


        /// <summary>
        /// With a null group the ID and name stay null and the row is marked as not picked; an
        /// empty list also leaves them null, because FirstOrDefault yields null and
        /// initialSHIDAndName returns at once.
        /// </summary>
        public SHCalculateInfo(List<SHInstance> groupSH)
        {
            if (groupSH != null)
            {
                _groupSH = groupSH;
                initialSHIDAndName(_groupSH.FirstOrDefault());
            }
            else
            {
                IsPicked = false;
            }
            // Every row starts in the "none" state, which is the text SyncInputDatas and
            // IsExportCheckBoxEnabled test for.
            _calResult = rm?.GetString(SHConstants.SH_CALCULATE_TEXT_NONE);
        }

        public List<SHInstance> GroupSH 
        {
            get { return _groupSH; }
            set { _groupSH = value; }
        }

        public SHInstance SH
        {
            get 
            {
                // The first instance of the group stands for the whole row; it is null when there
                // is no group.
                return _groupSH?[0];
            }
        }

        public bool IsFirstChild
        {
            get;
            set;
        } = false;

        public bool IsMergedInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Only a non-ignored child can become the lead; every sibling's flag is cleared first, so
        /// at most one child of a father is marked. SyncInputDatas uses this mark to pick the lead
        /// child when the rows are not merged.
        /// </summary>
        public void SetAsFirstChild()
        {
            if(IsFather == false  && IsIgnored == false)
            {
                foreach (SHCalculateInfo child in Father?.Children)
                {
                    child.IsFirstChild = false;
                }
                this.IsFirstChild = true;
            }
        }

        /// <summary>
        /// Always false for a row that is not merged, whatever its Children hold.
        /// </summary>
        public bool HasNotIgnoredChild()  //用于没有有效child的Merged info确定DataGrid中是否enable
        {
            bool hasNotIgnoredChild = false;
            if(IsMergedInfo == true)
            {
                foreach (SHCalculateInfo child in Children)
                {
                    if(child != null && child.IsIgnored == false)
                    {
                        hasNotIgnoredChild = true;
                        break;
                    }
                }
            }
            return hasNotIgnoredChild;
        }

        public SHCalculateInfo Father
        {
            get;
            set;
        } = null;

        public List<SHCalculateInfo> Children
        {
            get;
            set;
        } = null;

        /// <summary>
        /// Follows IsChecked only while the merged row is not ignored; otherwise it keeps its last
        /// value.
        /// </summary>
        public bool IsMergedInfoChecked
        {
            get;
            set;
        } = false;

        /// <summary>
        /// The setter raises no PropertyChanged, so other code learns of the change only through
        /// UpdateButtonStatusAction.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                if(IsMergedInfo == true && IsIgnored == false)
                {
                    IsMergedInfoChecked = value;
                }
                UpdateButtonStatusAction?.Invoke(this);
            }
        }

        public bool IsExported
        {
            get
            {
                return _isExported;
            }
            set
            {
                _isExported = value;
                UpdateButtonStatusAction?.Invoke(this);
            }
        }

        public string SHID
        {
            get
            {
                return _shID;
            }
            set
            {
                _shID = value;
            }
        }

        /// <summary>
        /// The ID is the "MC Part Number" parameter when it is non-empty, otherwise the element ID;
        /// the name is family and symbol joined by a colon.
        /// </summary>
        private void initialSHIDAndName(SHInstance sh)
        {
            if ( sh == null )
            {
                return;
            }
            string shManufacturerProductCode = null;
            string tempShManufacturerProductCode = null;
            string SH_CODE_PARAMKEY_MC_PART_NUMBER = "MC Part Number";
            SHInteractionManager.GetInstance().SHInteraction.GetParameterValue(sh.InstanceID, SH_CODE_PARAMKEY_MC_PART_NUMBER, ref tempShManufacturerProductCode);
            if (!string.IsNullOrEmpty(tempShManufacturerProductCode))
            {
                shManufacturerProductCode = tempShManufacturerProductCode;
            }
            else
            {
                shManufacturerProductCode = SHCommonLogic.GetInstanceElementID(sh);
            }
            _shID = shManufacturerProductCode;
            _shName = sh.GetFamilyName() + ":" + sh.GetFamilySymbolName();
        }

        /// <summary>
        /// Runs only when there are at least two children. For children A (not ignored), B
        /// (ignored) and C (not ignored) under a non-ignored parent, it gives ID "A\nC", the
        /// matching names and Count 2. A null child gives a null flag, which never equals the
        /// parent's bool, so it is skipped.
        /// </summary>
        public void ResetIDAndNameAndCountAndSupStat()
        {
            if(  Children?.Count > 1 )
            {
                _shID = "";
                _shName = "";
                int ChildCount = 0;
                foreach (SHCalculateInfo child in Children)
                {
                    if (this._isIgnored == child?._isIgnored)
                    {
                        ChildCount++;
                        _shID = _shID + child._shID + "\n";
                        _shName = _shName + child._shName + "\n";
                    }
                }
                // Removes the newline left after the last entry; when no child matches, both
                // strings stay empty and Count becomes 0.
                _shID = _shID.TrimEnd('\n');
                _shName = _shName.TrimEnd('\n');

                Count = ChildCount;

                // The support flag is copied from the first child even when that child's ignore
                // flag differs from the parent's.
                if (Children[0] != null)
                {
                    IsCalSupported = Children[0].IsCalSupported;
                }
            }
        }

        public List<string> NewSpecificationList
        {
            get;
            set;
        } = null;

        /// <summary>
        /// Takes the unique ID of the first MEP data entry of the support, or null when it has
        /// none.
        /// </summary>
        private string GetPipeIDOfSHWithOnlyOnePipe(SHCalculateInfo TheLeadChild)
        {
            string pipeID = null;
            MEPDataList LeadShMepDatas = SHInteractionManager.GetInstance().SHInteraction.getMepDatasBySH(TheLeadChild?.SH);
            if (LeadShMepDatas != null && LeadShMepDatas.Count > 0)
            {
                pipeID = LeadShMepDatas[0]?.UniqueIdentify();
            }

            return pipeID;
        }

        /// <summary>
        /// Works in three steps, each of which copies the lead child's data to every child with the
        /// given ignore flag. First the lengths are copied through the length history file. Then
        /// the specification list is copied in memory. Finally the loads are copied through the
        /// load history file. A missing length file or lead length entry stops all three steps,
        /// while a missing load file or lead load entry stops only the third.
        /// </summary>
        private void UpdateChildrenCalInputData(SHCalculateInfo TheLeadChild, bool isIgnored)
        {
            if (TheLeadChild != null)
            {
                //修改长度参数
                List<XMLMepLengthTem> templates = SHMepLengthComfig.GetAllMepLengthTemplates(StressCalLogic.SHHistoryLengthConfigFileName());
                if (templates == null)
                {
                    return;
                }
                // Keyed by support instance ID; a file holding the same SHElementId twice makes
                // Add throw.
                Dictionary<string, XMLMepLengthTem> elementId2LHistoryDatas = new Dictionary<string, XMLMepLengthTem>();
                foreach (XMLMepLengthTem template in templates)
                {
                    if (template != null)
                    {
                        elementId2LHistoryDatas.Add(template.SHElementId, template);
                    }
                }

                XMLMepLengthTem lTemplateOfLeadChild = null;
                if (elementId2LHistoryDatas.ContainsKey(TheLeadChild.SH?.InstanceID))
                {
                    lTemplateOfLeadChild = elementId2LHistoryDatas[TheLeadChild.SH?.InstanceID];
                }
                if (lTemplateOfLeadChild == null)
                {
                    return;
                }

                // The lead child passes this filter too, so its own entry is also replaced by a
                // fresh template holding only its first pipe's values.
                foreach (SHCalculateInfo child in Children)
                {
                    if (child != null && child.IsIgnored == isIgnored)
                    {
                        XMLMepLengthTem lNewTemplate = new XMLMepLengthTem(child.SH.InstanceID);
                        lNewTemplate.PipeLengthInfos = new List<PipeLineInfo>();
                        // Each child gets one length record under its own first pipe ID, which may
                        // be null; if the lead has no length records, the child's list stays
                        // empty.
                        PipeLineInfo pipeInfo = new PipeLineInfo(GetPipeIDOfSHWithOnlyOnePipe(child));

                        if (lTemplateOfLeadChild.PipeLengthInfos != null && lTemplateOfLeadChild.PipeLengthInfos.Count > 0)
                        {
                            pipeInfo.ValueList = lTemplateOfLeadChild.PipeLengthInfos[0]?.ValueList;
                            lNewTemplate.PipeLengthInfos.Add(pipeInfo);
                        }

                        // Remove-then-Add replaces any earlier entry of the child, so the saved
                        // file holds one entry per instance ID.
                        if (elementId2LHistoryDatas.ContainsKey(child.SH.InstanceID))
                        {
                            elementId2LHistoryDatas.Remove(child.SH.InstanceID);
                        }
                        elementId2LHistoryDatas.Add(child.SH.InstanceID, lNewTemplate);
                    }

                }

                List<XMLMepLengthTem> lAllMepLengthTemplates = new List<XMLMepLengthTem>();
                lAllMepLengthTemplates.AddRange(elementId2LHistoryDatas.Values);
                SHMepLengthComfig.SaveAllMepLengthTemplates(lAllMepLengthTemplates, StressCalLogic.SHHistoryLengthConfigFileName());



                //修改规范参数
                var TheLeadChildNewSpecificationList = TheLeadChild.NewSpecificationList;
                foreach(SHCalculateInfo child in Children)
                {
                    if (child != null && child.IsIgnored == isIgnored)
                    {
                        child.NewSpecificationList = TheLeadChildNewSpecificationList;
                    }
                }



                //修改载荷参数
                List<XMLMepLoadTem> templateTems = SHMepLoadComfig.GetAllMepLoadTemplates(StressCalLogic.SHHistoryLoadConfigFileName());
                if (templateTems == null)
                {
                    return;
                }
                // Load history is keyed by pipe ID, not by support ID, which is why the lead's
                // entry is found through its first pipe.
                Dictionary<string, XMLMepLoadTem> elementId2MHistoryDatas = new Dictionary<string, XMLMepLoadTem>();
                foreach (XMLMepLoadTem templateTem in templateTems)
                {
                    if (templateTem != null)
                    {
                        elementId2MHistoryDatas.Add(templateTem.MepElementId, templateTem);
                    }
                }


                string TheLeadChildPipeID = GetPipeIDOfSHWithOnlyOnePipe(TheLeadChild);
                XMLMepLoadTem lTemplateTemOfLeadChild = null;
                if (TheLeadChildPipeID != null && elementId2MHistoryDatas.ContainsKey(TheLeadChildPipeID))
                {
                    lTemplateTemOfLeadChild = elementId2MHistoryDatas[TheLeadChildPipeID];
                }
                if (lTemplateTemOfLeadChild == null)
                {
                    return;
                }

                foreach (SHCalculateInfo child in Children)
                {
                    if (child != null && child.IsIgnored == isIgnored)
                    {
                        string pipeID = GetPipeIDOfSHWithOnlyOnePipe(child);
                        // A child without any pipe gets no load entry, although it still received
                        // a length template in the first step.
                        if (pipeID == null)
                        {
                            continue;
                        }

                        XMLMepLoadTem lNewTemplateTem = new XMLMepLoadTem();
                        lNewTemplateTem.MepElementId = pipeID;
                        lNewTemplateTem.UserDefineValue = lTemplateTemOfLeadChild.UserDefineValue;
                        lNewTemplateTem.Materials = lTemplateTemOfLeadChild.Materials;


                        if (elementId2MHistoryDatas.ContainsKey(pipeID))
                        {
                            elementId2MHistoryDatas.Remove(pipeID);
                        }
                        elementId2MHistoryDatas.Add(pipeID, lNewTemplateTem);
                    }
                }

                List<XMLMepLoadTem> lAllMepLoadTemplates = new List<XMLMepLoadTem>();
                lAllMepLoadTemplates.AddRange(elementId2MHistoryDatas.Values);
                SHMepLoadComfig.SaveAllMepLoadTemplates(lAllMepLoadTemplates, StressCalLogic.SHHistoryLoadConfigFileName());
            }
        }

        /// <summary>
        /// Acts only on merged rows. When not merged, it needs a result other than "none" and uses
        /// the child marked by SetAsFirstChild. When merged, it uses the first matching child whose
        /// result equals the parent's satisfied or unsatisfied text. A merged parent still at
        /// "none" finds no lead, so nothing is copied.
        /// </summary>
        public void SyncInputDatas(bool isMerged, bool isIgnored)
        {
            if(IsMergedInfo == true)
            {
                SHCalculateInfo LeadChild = null;
                
                if (false == isMerged)
                {
                    if (this._calResult == rm?.GetString(SHConstants.SH_CALCULATE_TEXT_NONE))
                    {
                        return;
                    }
                    else
                    {
                        foreach(SHCalculateInfo child in Children)
                        {
                            if(child != null && child.IsIgnored == isIgnored && LeadChild == null)
                            {
                                if(child.IsFirstChild == true)
                                {
                                    LeadChild = child;
                                    break;
                                }
                            }
                        }
                    }
                }
                else if(this._calResult == rm?.GetString("Stress_SatisfyStr"))
                {
                    foreach (SHCalculateInfo child in Children)
                    {
                        if (child != null && child.IsIgnored == isIgnored)
                        {
                            if( child?._calResult == rm?.GetString("Stress_SatisfyStr") && LeadChild == null )
                            {
                                LeadChild = child;
                                break;
                            }
                        }
                    }
                }
                else if(this._calResult == rm?.GetString("Stress_DissatisfyStr"))
                {
                    foreach (SHCalculateInfo child in Children)
                    {
                        if (child != null && child.IsIgnored == isIgnored)
                        {
                            if(child?._calResult == rm?.GetString("Stress_DissatisfyStr") && LeadChild == null)
                            {
                                LeadChild = child;
                                break;
                            }
                        }
                    }
                }

                if(LeadChild == null)
                {
                    return;
                }

                UpdateChildrenCalInputData(LeadChild, isIgnored);
            }
        }

        /// <summary>
        /// With isMerged false, the parent's result is pushed down to every child whose ignore flag
        /// equals its own. With isMerged true, the children's results are folded up into the
        /// parent. Only rows with at least two children are touched.
        /// </summary>
        public void ResetCalResult(bool isMerged)
        {
            if (Children?.Count > 1)
            {
                if (false == isMerged)
                {
                    foreach (SHCalculateInfo child in Children)
                    {
                        if ( this._isIgnored == child?._isIgnored )
                        {
                            child._calResult = this._calResult;
                        }
                    }
                }
                else   //满 减 全不满 全空
                {
                    // One satisfied child is enough to make the parent satisfied. Failing that,
                    // all "none" gives "none", and any unsatisfied child gives unsatisfied. For
                    // example, children [none, unsatisfied, none] give WholeChildCount 3,
                    // UnCalCount 2 and UnSatisfiedCount 1, so the parent becomes unsatisfied.
                    int UnSatisfiedCount = 0;
                    int UnCalCount = 0;
                    int WholeChildCount = 0;
                    bool IsSatisfied = false;
                    foreach (SHCalculateInfo child in Children)
                    {
                        if (this._isIgnored == child?._isIgnored)
                        {
                            WholeChildCount++;
                            if (child._calResult == rm?.GetString("Stress_SatisfyStr")) //有一个满足的情况
                            {
                                this._calResult = rm?.GetString("Stress_SatisfyStr");
                                IsSatisfied = true;
                                break;
                            }
                            else if (child._calResult == rm?.GetString("Stress_DissatisfyStr"))
                            {
                                UnSatisfiedCount++;
                            }
                            else if (child._calResult == rm?.GetString(SHConstants.SH_CALCULATE_TEXT_NONE))
                            {
                                UnCalCount++;
                            }
                        }
                    }

                    if (IsSatisfied == false)
                    {
                        // With no matching child both counts are 0, so they are equal and the
                        // parent becomes "none"; a mix of other texts matching neither case leaves
                        // the parent's result unchanged.
                        if ( UnCalCount == WholeChildCount)
                        {
                            this._calResult = rm?.GetString(SHConstants.SH_CALCULATE_TEXT_NONE);
                        }
                        else if (UnSatisfiedCount > 0)
                        {
                            this._calResult = rm?.GetString("Stress_DissatisfyStr");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputed on each read; the CalResult setter raises its change notice because the text
        /// depends on the result.
        /// </summary>
        public string SHStatusText
        {
            get 
            {
                string calResult = SHID + ";" + CalResult;
                return calResult;
            }
        }

        public string SHName
        {
            get { return _shName; }
            set { _shName = value; }
        }

        /// <summary>
        /// This method only returns the value; nothing here stores it in IsCalSupported. A merged
        /// row defers to its first child. Any other row needs its manufacturer in the table with
        /// both support flags set, must not be a drum, a user-connectable system direction or a
        /// clamp, and, if it is assembled, must neither be a root on a plane nor be related to
        /// itself alone.
        /// </summary>
        public bool GetIfIsCalSuSupported()
        {
            if (IsMergedInfo == true && Children != null && Children.FirstOrDefault() != null)
            {
                return Children.FirstOrDefault().IsCalSupported;
            }

            bool manufacutInfoSupport = true;
            bool manufacturerSupportCal = true;

            // An unknown manufacturer code already makes the result false; manufacturerSupportCal
            // keeps its default of true in that case.
            if (!SHCommonSettings.ManuCodeToManufacturerData.ContainsKey(SH?.FamilyData?.ManufacturerCode))
            {
                manufacutInfoSupport = false;
            }
            else
            {
                manufacutInfoSupport = SHCommonSettings.ManuCodeToManufacturerData[SH?.FamilyData?.ManufacturerCode].IsSupportCal;
                manufacturerSupportCal = SHCommonSettings.ManuCodeToManufacturerData[SH?.FamilyData?.ManufacturerCode].IsSupportCheck;
            }
            //巻取りドラム  卷取滚筒
            if (SH.FamilyData.UsageFlag == SHUsageFlag.SHON_DRUM)
            {
                manufacutInfoSupport = false;
            }
            //ユーザー接続可  用户连接可
            if (this.SH.FamilyData.SystemDirType == MEPSystemDirection.SUCH_USERCONECTABLE)
            {
                manufacutInfoSupport = false;
            }

            //Assemblyの部品やAssembly本体
            //装配部件或者装配主体
            if (this.SH.FamilyData.UsageFlag == SHUsageFlag.SHON_ASSEMBLED)
            {
                if (judgeIsRootOnPlane(SH.FamilyData))
                {
                    manufacutInfoSupport = false;
                }
                else
                {
                    HashSet<string> AllRelatedIDs = new HashSet<string>();
                    AllRelatedIDs = SHCommonLogic.getAllRelatedSHInculdeAssInCurDoc(SH.InstanceID);
                    // An assembled support whose related set holds only its own ID is not treated
                    // as supported.
                    if (AllRelatedIDs.Count == 1 && AllRelatedIDs.Contains(SH.InstanceID))
                    {
                        manufacutInfoSupport = false;
                    }
                }
            }
            bool isClampType = SHInstallLogic.JudgeSHInstanceIsClamp(SH.FamilyData);
            return manufacutInfoSupport && manufacturerSupportCal && !isClampType;
        }

        public bool IsCalSupported
        {
            get;
            set;
        }

        /// <summary>
        /// The enable check below compares against this text, so with a null resource manager both
        /// texts are null and the row counts as supported.
        /// </summary>
        public string IsCalSupportedText
        {
            get
            {
                System.Resources.ResourceManager rm = SHCommonSettings.SHResourceManager;
                return !IsCalSupported ? rm?.GetString("UI_IsNotCalSupported") : rm?.GetString("UI_IsCalSupported");
            }
        }

        /// <summary>
        /// For a single instance that is an assembly root with more than one found part, an
        /// assembly drawing is made; several instances give an integrated drawing. Otherwise, or
        /// when the drawing left the stream null, the first instance's own picture is used. The
        /// caller passes null so that this fallback can apply.
        /// </summary>
        public void GetBitmapImage(ref List<byte> PngStream)
        {
            // An empty list returns with the stream untouched, while a null group falls past all
            // three Count tests, because comparisons with a null int? are false, and reaches the
            // fallback with a null instance.
            if ( _groupSH?.Count < 1)
            {
                return;
            }
            if ( _groupSH?.Count == 1 )
            {
                var shInstance = _groupSH?[0];
                if( shInstance.IsAssemblyRootPart() == true )
                {
                    Dictionary<string, SHInstance> allAssPartIdToInstanceMap = new Dictionary<string, SHInstance>();
                    HashSet<string> allAsseblyPartIds = SHInstanceDB.getAllAssemblyPartIds(shInstance.InstanceID, allAssPartIdToInstanceMap);
                    if (allAsseblyPartIds?.Count > 1)
                    {
                        List<SHInstance> shs = new List<SHInstance>();
                        foreach (string partId in allAsseblyPartIds)
                        {
                            if (allAssPartIdToInstanceMap.ContainsKey(partId))
                            {
                                shs.Add(allAssPartIdToInstanceMap[partId]);
                            }
                        }
                        if (shs.Count > 1)
                        {
                            SHDrawingLogic.GetPngStreamOfAssemblySH(shs, ref PngStream);
                        }
                    }
                }
            }
            else if ( _groupSH?.Count > 1 )
            {
                SHDrawingLogic.GetPngStreamOfIntegratedSH(_groupSH, ref PngStream);
            }
            if (PngStream == null)
            {
                PngStream = SHBOMRowParameters.GetPngStreamOfSH(_groupSH?[0]);
            }
        }

        //交由UI显示
        public BitmapImage SHLagendPic
        {
            get
            {
                if(Children?.Count > 1 )
                {
                    return Children[0]?.SHLagendPic;
                }
                List<byte> PngStream = null;
                GetBitmapImage(ref  PngStream);
                if (PngStream != null)
                {
                    _curImage = new BitmapImage();
                    using (MemoryStream ms = new MemoryStream(PngStream.ToArray()))
                    {
                        _curImage.BeginInit();
                        _curImage.StreamSource = ms;
                        // OnLoad reads all the bytes during EndInit, which is why the MemoryStream
                        // can be disposed when the using block ends.
                        _curImage.CacheOption = BitmapCacheOption.OnLoad;
                        _curImage.EndInit();
                        // A frozen image is read-only and can be used from threads other than the
                        // one that created it.
                        _curImage.Freeze();
                    }
                }
                return _curImage;
            }
            set
            {
                _curImage = value;
            }
        }

        public string CalResult
        {
            get
            {
                return _calResult;
            }
            set
            {
                _calResult = value;
                // IsExportCheckBoxEnabled and SHStatusText are computed from the result, so their
                // bindings are told to refresh along with it.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CalResult"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsExportCheckBoxEnabled"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SHStatusText"));
            }
        }

        /// <summary>
        /// For a row with at least two children and MegredDataIsIgnoredCheck set, the value goes to
        /// the children's fields directly. This skips their setters, so their IsFirstChild marks
        /// stay, and the parent's own flag is left as it was. Otherwise the row's own flag is set.
        /// An ignored row is always unchecked, and a single row also loses its lead mark. No
        /// PropertyChanged is raised.
        /// </summary>
        public bool IsIgnored
        {
            get
            {
                return _isIgnored;
            }
            set
            {
                if( Children?.Count > 1 )
                {
                    if (this.MegredDataIsIgnoredCheck == true)
                    {
                        foreach (SHCalculateInfo child in Children)
                        {
                            if (child != null)
                            {
                                child._isIgnored = value;
                                if (child._isIgnored == true)
                                {
                                    child.IsChecked = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        _isIgnored = value;
                        if (_isIgnored == true)
                        {
                            IsChecked = false;
                        }
                    }
                }
                else
                {
                    _isIgnored = value;
                    if (_isIgnored == true)
                    {
                        IsChecked = false;
                    }
                    if (IsFirstChild == true)
                    {
                        IsFirstChild = false;
                    }
                }
                
            }
        }

        public bool IsExportCheckBoxEnabled
        {
            get
            {
                // Export needs a real result: the "none" text, a null result or an ignored row all
                // disable the box.
                if (this._calResult == rm?.GetString(SHConstants.SH_CALCULATE_TEXT_NONE) || this._calResult == null || IsIgnored== true)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Checking needs a non-ignored row whose support text is the "supported" resource text.
        /// </summary>
        public bool IsCheckdCheckBoxEnabled
        {
            get
            {
                System.Resources.ResourceManager rm = SHCommonSettings.SHResourceManager;
                if (IsIgnored == true || IsCalSupportedText != rm?.GetString("UI_IsCalSupported"))
                {
                    return false;
                }
                return true;
            }
        }

        public SHStressCalculateVM SHCalculateVM
        {
            get
            {
                return _shCalculateVM;
            }
            set
            {
                _shCalculateVM = value;
            }
        }

        /// <summary>
        /// Only the first call builds the view model; later calls do nothing, so a different
        /// stressCalUI or inBatch value passed then is not applied. The view model's constructor
        /// has already calculated once before the specification list is applied here.
        /// </summary>
        public void InitSHCalculateVM(SHStressCalculate stressCalUI, bool inBatch = false)
        {
            try
            {
                if (_shCalculateVM == null)
                {
                    _shCalculateVM = new SHStressCalculateVM(_groupSH, stressCalUI, inBatch);
                    _shCalculateVM.RecalUpdateCalResult += UpdateCalResultAction;
                    _shCalculateVM.SyncPipeLineInfosToRecal += SyncPipeLineInfosToRecalAction;
                    if (NewSpecificationList != null && NewSpecificationList.Count > 0)
                    {
                        // i advances only for non-null grid rows, so the list needs at least as
                        // many entries as there are non-null rows; a shorter list makes the
                        // indexer throw.
                        int i = 0;
                        foreach (ElementGridData po in _shCalculateVM.ElementGridDatas)
                        {
                            if (po != null)
                            {
                                po.NewSpecification = NewSpecificationList[i];
                                i++;
                            }
                        }
                        // Reuses the drop-down handler with null arguments. It recalculates with
                        // the new specifications and raises RecalUpdateCalResult, so
                        // UpdateCalResultAction already runs during this initialization.
                        _shCalculateVM.SpecificationComboBox_DropDownClosed(null, null);
                    }

                    // A satisfaction value other than the three handled here leaves CalResult as
                    // it was.
                    var shIsSatisfied = _shCalculateVM?.SHIsSatisfied;
                    {
                        if (shIsSatisfied == SHCalculateSatisfy.SATISFY)
                        {
                            CalResult = rm?.GetString("Stress_SatisfyStr");
                        }
                        else if (shIsSatisfied == SHCalculateSatisfy.NOT_SATISFY)
                        {
                            CalResult = rm?.GetString("Stress_DissatisfyStr");
                        }
                        else if (shIsSatisfied == SHCalculateSatisfy.UNCHECK)
                        {
                            CalResult = rm?.GetString(SHConstants.SH_CALCULATE_TEXT_NONE);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Flag 1 means only SuspendSteel holds a value (non-empty and not "None"), and Flag 2
        /// means only CrossedSteel does; both set or both unset leave 0 and give false. For
        /// example, SuspendSteel "None" with a CrossedSteel value gives Flag 2, which is a root on
        /// a plane when the connect type is support-by-wall or support-in-wall.
        /// </summary>
        private bool judgeIsRootOnPlane(SHFamilyProperty shFm)
        {
            if(shFm == null)
            {
                return false;
            }
            string strNone = "None";
            if (shFm.UsageFlag == SHUsageFlag.SHON_ASSEMBLED)
            {
                int Flag = 0;
                if (string.IsNullOrEmpty(shFm.SuspendSteel) || shFm.SuspendSteel == strNone)
                {
                    if (!string.IsNullOrEmpty(shFm.CrossedSteel) && shFm.CrossedSteel != strNone)
                    {
                        Flag = 2;
                    }
                }
                else if (string.IsNullOrEmpty(shFm.CrossedSteel) || shFm.CrossedSteel == strNone)
                {
                    if (!string.IsNullOrEmpty(shFm.SuspendSteel) && shFm.SuspendSteel != strNone)
                    {
                        Flag = 1;
                    }
                }

                if (Flag == 1 && shFm.ConnectType == SHConnectType.EM_ASS_CONNECT_TYPE_CEILING_IN_WALL)
                {
                    return true;
                }
                else if (Flag == 2)
                {
                    if (shFm.ConnectType == SHConnectType.EM_ASS_CONNECT_TYPE_SUPPORT_BY_WALL 
                        || shFm.ConnectType == SHConnectType.EM_ASS_CONNECT_TYPE_SUPPORT_IN_WALL)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }


    /// <summary>
    /// View model for a small dialog that asks for a name; OK closes it with a true result only
    /// when the name has non-whitespace text.
    /// </summary>
    internal class TestInputVM : CBaseViewModel
    {
        private Window m_myWnd;

        private string m_Name;

        public RelayCommand m_OKCommand;

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; OnPropertyChanged("Name"); }
        }

        public TestInputVM(Window myWnd)
        {
            m_myWnd = myWnd;
            m_OKCommand = new RelayCommand(param =>
            {
                OKBtn_Click();
            });
        }

        public ICommand OKCommand
        {
            get { return m_OKCommand; }
        }

        /// <summary>
        /// Setting DialogResult only works on a window opened with ShowDialog; on a modeless window
        /// WPF throws.
        /// </summary>
        public void OKBtn_Click()
        {
            if (string.IsNullOrWhiteSpace(m_Name))
            {
                return;
            }
            m_myWnd.DialogResult = true;
            m_myWnd.Close();
        }
    }

    /// <summary>
    /// One instance is shared across every opening of the array panel; the view is created in
    /// showUI and dropped on close, while the entered values stay on the instance between openings.
    /// </summary>
    public class ArraySHVM : CBaseViewModel
    {
        /// <summary>
        /// Created on the first getInstance call and never replaced.
        /// </summary>
        private static ArraySHVM m_singletonInstance = null;
        private ArraySH m_view;
        private RelayCommand m_acceptCmd;

        private double m_offset;
        private ushort m_num;
        private bool m_AcrossFittingsFlag = false;  //是否跨过异形管件布置
        /// <summary>
        /// The starting offset shown in the panel; acceptCommandExecute passes it through
        /// ConvertInchValue before use.
        /// </summary>
        private const double DEFAULT_OFFSET_VALUE = 500;
        /// <summary>
        /// Upper bound for the number of copies, also shown in ArrayNumRange as "(1-999)".
        /// </summary>
        private const int NUM_MAX_VALUE = 999;
        /// <summary>
        /// Set by closeUI so that Window_Closed can tell a close by code from a close by the user.
        /// </summary>
        private bool m_isCloseByProgram = false;//是否因为程序原因关闭界面
        /// <summary>
        /// Owner window handle, used both as the panel's owner and as the target of the posted key
        /// message.
        /// </summary>
        private IntPtr m_hwnd = new IntPtr();

        public const int WM_KEYDOWN = 0x0100; //键盘按下
        
        /// <summary>
        /// PostMessage queues the message and returns without waiting for the target window to
        /// handle it.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int PostMessage(int hWnd, int Msg, int wParam, int lParam);

        private ArraySHVM()
        {
            m_offset = DEFAULT_OFFSET_VALUE;
            m_num = 1;

            m_acceptCmd = new RelayCommand(param =>
            {
                this.acceptCommandExecute();
            }, param =>
            {
                return this.canAcceptCommandExecute();
            });
        }

        public static ArraySHVM getInstance()
        {
            if (m_singletonInstance == null)
            {
                m_singletonInstance = new ArraySHVM();
            }
            else
            {
                // On repeat calls the close flag is cleared, so each new use of the panel starts
                // as if the user had not closed it yet.
                m_singletonInstance.m_isCloseByProgram = false;
            }

            return m_singletonInstance;
        }

        /*-----------------------------property*/
        public double ArrayOffset
        {
            get
            {
                return m_offset;
            }
            set
            {
                // Stored as an absolute value, so -250 becomes 250; direction is not kept.
                m_offset = Math.Abs(value);
                this.OnPropertyChanged("ArrayOffset");
            }
        }

        public string ArrayNumRange
        {
            get
            {
                System.Resources.ResourceManager rm = SHCommonSettings.SHResourceManager;
                // Shows the localized label followed by the range, for example "(1-999):".
                return string.Format( "{0}(1-{1}):", rm.GetString("UI_ArrayNum"), ArrayMaxNum );
            }
        }

        public ushort ArrayNum
        {
            get
            {
                return m_num;
            }
            set
            {
                m_num = value;
                this.OnPropertyChanged("ArrayNum");
            }
        }

        public ushort ArrayMaxNum
        {
            get
            {
                return NUM_MAX_VALUE;
            }
        }

        public bool AcrossFittingsFlag {
            get
            {
                return m_AcrossFittingsFlag;
            }
            set
            {
                m_AcrossFittingsFlag = value;
                this.OnPropertyChanged("AcrossFittingsFlag");
            }
        }

        /*------------------------Command*/
        public ICommand AcceptCommand
        {
            get { return m_acceptCmd; }
        }

        /// <summary>
        /// The support the panel places copies of.
        /// </summary>
        public SHInstance ArraySupport { get; set; }

        /// <summary>
        /// With valid data, places the copies in Revit's API context (the external event) and
        /// closes the panel.
        /// </summary>
        public void acceptCommandExecute()
        {
            if (!ArrayNumDataValid() || !ArrayOffsetDataValid() || ArraySupport == null)
            {
                return;
            }
            // The values are copied into locals that the queued lambda captures, so the later call
            // uses the values from the moment of the click even though the panel closes right
            // after queuing.
            SHInstance support = ArraySupport;
            int count = ArrayNum;
            double offset = BelviLixRevitSHInteraction.ConvertUtility.ConvertInchValue(ArrayOffset);
            bool acrossFittings = AcrossFittingsFlag;
            ExternalEventHelper.Invoke(app => SHInstallLogic.ArraySH(support, count, offset, acrossFittings), "Array Supports");
            closeUI();
        }

        /// <summary>
        /// Unlike ArrayNumDataValid, this allows ArrayNum 0. With 0 the button stays enabled, but
        /// acceptCommandExecute returns without doing anything.
        /// </summary>
        public bool canAcceptCommandExecute()
        {
            if (this.ArrayNum > this.ArrayMaxNum)
            {
                return false;
            }

            // Offsets below 0.0001 in size count as zero.
            if (Math.Abs(m_offset) < 0.0001)
            {
                return false;
            }

            return true;
        }

        /*-----------------------------------*/

        public void showUI(IntPtr hwnd)
        {
            // The view is created only when none exists, and DataContext is set once then; the
            // owner handle is set again on every call.
            m_hwnd = hwnd;
            if (m_view == null)
            {
                m_view = new ArraySH(m_hwnd);
                m_view.DataContext = this;
            }

            System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(m_view);
            helper.Owner = m_hwnd;  //指示UI面板的父窗口是revit窗口。当最小化revit窗口时，UI面板会随之最小化
            m_view.Show();
        }

        /// <summary>
        /// Does nothing when the panel is not open.
        /// </summary>
        public void adjustUIPos(double topPos, double leftPos)
        {
            if (m_view != null)
            {
                m_view.Top = topPos;
                m_view.Left = leftPos;
            }
        }

        public bool isUIVisible()
        {
            if (m_view == null)
            {
                return false;
            }

            return m_view.IsVisible;
        }

        public void closeUI()
        {
            // Set before Close because Close raises Window_Closed, which must see that the close
            // came from code and then skip the Escape message.
            m_isCloseByProgram = true;

            m_view.Close();
            m_view = null;
        }

        //UI的数据是否有效，用于点击“接受”按钮的时候
        public bool ArrayNumDataValid()
        {
            // Both bounds matter, because ArrayNum can be 0 even though it cannot be negative.
            if (ArrayNum > this.ArrayMaxNum || ArrayNum <= 0)
            {
                return false;
            }

            return true;
        }
        //UI的数据是否有效
        public bool ArrayOffsetDataValid()
        {
            if (Math.Abs(m_offset) < 0.0001)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// When the data is invalid, a message is shown and the mouse is captured, so mouse input
        /// keeps going to the panel until the data is corrected. Valid data releases the capture.
        /// Each time the pointer leaves with bad data, the message is shown again.
        /// </summary>
        public void Window_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is ArraySH)
            {
                ArraySH Win = sender as ArraySH;
                if (ArrayNum > this.ArrayMaxNum || ArrayNum <= 0 || Math.Abs(m_offset) < 0.0001)
                {
                    var rm = SHCommonSettings.SHResourceManager;
                    System.Windows.Forms.MessageBox.Show("Data error", rm.GetString("UI_WaringTitle"));
                    if (Win.IsMouseCaptured == false)
                    {
                        Win.CaptureMouse();
                    }
                }
                else
                {
                    if (Win.IsMouseCaptured == true)
                    {
                        Win.ReleaseMouseCapture();
                    }
                }
            }
        }

        /// <summary>
        /// Releases any capture left by MouseLeave once the pointer is back inside the panel.
        /// </summary>
        public void Window_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is ArraySH)
            {
                ArraySH Win = sender as ArraySH;
                if (Win.IsMouseCaptured == true)
                {
                    Win.ReleaseMouseCapture();
                }
            }
        }

        public void Window_Closed(object sender, EventArgs e)
        {
            // A user close sends an Escape key-down to the owner window, as if Escape had been
            // pressed there.
            if (m_isCloseByProgram == false)   //用户点击窗口的x或者按下ESC
            {
                ArraySHVM.PostMessage((int)m_hwnd, ArraySHVM.WM_KEYDOWN, 0x1B, 0);  //0x1B：ascii码中的ESC
            }

            m_isCloseByProgram = false;
            // The view is dropped so the next showUI builds a new window.
            m_view = null;
        }
    }

     /// <summary>
     /// Min and Max default to 0, so with no bounds set only 0 (or an empty entry) passes.
     /// </summary>
     public class ArrayOffsetRule : System.Windows.Controls.ValidationRule
    {
        private double _min;
        private double _max;

        public ArrayOffsetRule()
        {
        }

        public double Min
        {
            get { return _min; }
            set { _min = value; }
        }

        public double Max
        {
            get { return _max; }
            set { _max = value; }
        }


        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            double distance = 0;

            // An empty string keeps distance at 0 and goes on to the range check. A null or
            // non-string value throws inside the try and is reported through the catch as an
            // invalid entry.
            try
            {
                if (((string)value).Length > 0)
                    distance = Double.Parse((String)value);
            }
            catch (Exception e)
            {
                return new System.Windows.Controls.ValidationResult(false, "Illegal characters or " + e.Message);
            }

            // Both bounds are inclusive: with Min 1 and Max 999, the values 1 and 999 pass and 0
            // fails.
            if ((distance < Min) || (distance > Max))
            {
                return new System.Windows.Controls.ValidationResult(false,
                    "Please enter an age in the range: " + Min + " - " + Max + ".");
            }
            return new System.Windows.Controls.ValidationResult(true, null);
        }
    }

}
