/*
 * Builds the editable list of MEP system types for one domain (piping or HVAC) of a Revit
 * document, with a classification filter, duplicate and remove commands, and bulk editing. The
 * constructor reads every system type together with the systems that use it and wraps each one in
 * a SystemTypeItemVM. It gives each distinct system classification one bit flag and feeds those
 * flags to FilterList, whose changes refresh SystemTypesLcv. When one row's property changes, the
 * row raises an event, and the matching handler copies that choice to every selected row still
 * shown in the view. The shared selfChange flag stops those copies from triggering the handler
 * again. GetChanges later collects the rows that are edited, new or marked deleted, and Dispose
 * detaches the handlers.
 */
#region Namespaces
using System;
using System.Linq;
using System.Windows.Data;
using System.Collections.Generic;
using Autodesk.Revit.DB;

using Welvidor;
using Welvidor.WPFAPI.ViewModels;
using Welvidor.WPFAPI.ViewModels.Utils;
using Welvidor.WPFAPI.Utils;
using Welvidor.RevitCommonUtils;
using Welvidor.RevitAPI;
using Welvidor.RevitAPI.Element;
using Welvidor.BelviLix;
using Welvidor.BelviLix.Utils;
#endregion

namespace Welvidor.BelviLix.ViewModels
{
  public class SystemTypeListVM : VMBase, IDisposable
  {
    #region Private Member Variables
    /// <summary>
    /// Holds every row, including new duplicates and rows marked deleted; a row leaves the list
    /// only when a new row is removed.
    /// </summary>
    List<SystemTypeItemVM> systemTypeItems;
    List<SimpleItemVM> linePatterns;
    List<SimpleItemVM> materialItems;
    List<SimpleItemVM> systemClassItems;
    /// <summary>
    /// Holds the document's fluid types, loaded only for the piping domain and null otherwise, and
    /// is handed to each row.
    /// </summary>
    List<CRevFluid> allFluids;
    /// <summary>
    /// Maps each classification met so far to its bit flag: the first gets 1, the second 2, the
    /// third 4, so the filter can tell them apart.
    /// </summary>
    Dictionary<MEPSystemClassification, int> usedClassifications;
    /// <summary>
    /// Set while a bulk-copy handler runs, so the change events that its own updates raise on other
    /// rows are ignored rather than copied again.
    /// </summary>
    bool selfChange = false;
    Domain domain;
    Document document;
    #endregion

    #region Constructor
    public SystemTypeListVM(Document doc, Domain dom, 
                            List<SimpleItemVM> patterns, List<SimpleItemVM> materials)
    {
      document = doc;      
      domain = dom;
      linePatterns = patterns;
      materialItems = materials;
      systemTypeItems = new List<SystemTypeItemVM>();
      systemClassItems = new List<SimpleItemVM>();

      allFluids = null;
      if(domain == Domain.DomainPiping)
      {
        allFluids = CRevFluid.getAllFluidTypes(doc);
      }

      // Maps each system type id to the systems that use it; the plumbing discipline is used for
      // piping and mechanical for any other domain.
      Dictionary<ElementId, List<MEPSystem>> systems = null;
      if(domain == Domain.DomainPiping)
        systems = ElementIter.MEPSystemsOfSystemTypeMapping(doc, ViewDiscipline.Plumbing);
      else
        systems = ElementIter.MEPSystemsOfSystemTypeMapping(doc, ViewDiscipline.Mechanical);

      usedClassifications = new Dictionary<MEPSystemClassification, int>();
      int indexBit = 0;

      foreach (KeyValuePair<ElementId, List<MEPSystem>> pair in systems)
      {
        Element sysTypeElement = doc.GetElement(pair.Key);
        // An id whose element cannot be found gets no row at all.
        if(sysTypeElement != null)
        {
          MEPSystemType sysType = (MEPSystemType)sysTypeElement;
          // The last argument tells the row whether any system uses this type; Remove reads it
          // back through ContainsSystems.
          SystemTypeItemVM item = new SystemTypeItemVM(sysType, allFluids, 
                                                       linePatterns, materialItems, (pair.Value.Count > 0));
          InitEvents(item);
          systemTypeItems.Add(item);

          string classificationStr = null;
          // The row gets a filter flag and a classification text only when the classification
          // parameter can be read as a string; otherwise its FilterId stays as the row was built.
          if(CElementParameters.tryGetValue<string>(sysType, BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM, ref classificationStr))
          {
            SimpleItemVM sivm = new SimpleItemVM(classificationStr);
            // The first row of a classification creates its filter entry, named by that row's
            // parameter text; for example, classifications met in the order Supply Air, Return
            // Air, Supply Air get flags 1, 2, 1.
            if(!usedClassifications.ContainsKey(sysType.SystemClassification))
            {
              int v = 0;
              v = (1 << indexBit);
              indexBit++;

              usedClassifications.Add(sysType.SystemClassification, v);
              sivm.Id = v;
              item.FilterId = v;
              systemClassItems.Add(sivm);
            }
            else
            {
              item.FilterId = usedClassifications[sysType.SystemClassification];
            }
            item.SystemClassificationStr = classificationStr;
          }
        }
      }

      // The filter holds one entry per distinct classification, and each entry's Id is that
      // classification's bit flag.
      FilterList = CRevFilterListVM.genericFilterList(systemClassItems);
      FilterList.useSelectAllAndNoneButtons();
      FilterList.refresh();

      // The view wraps the same list object, so inserts and removals on systemTypeItems appear
      // after RefreshSafe.
      SystemTypesLcv = new ListCollectionView(systemTypeItems);
      SystemTypesLcv.CustomSort = new SystemTypeNameComparer();
      SystemTypesLcv.Filter = o => { return SystemListItemVisible(o); };
      // The view starts with no current row.
      SystemTypesLcv.MoveCurrentTo(null);

      // Every filter toggle re-runs SystemListItemVisible over all rows.
      FilterList.actionChangedFilter = o => { SystemTypesLcv.RefreshSafe(); };
      DuplicateCmd = new RelayCommand(param => Duplicate(param));
      RemoveCmd = new RelayCommand(param => Remove(param));
    }
    #endregion
   
    #region Public Properties
    public RelayCommand DuplicateCmd { get; private set; }
    public RelayCommand RemoveCmd { get; private set; }

    [RestorableProperty(IsNested = true)]
    public CRevFilterListVM FilterList { get; private set; }
    public ListCollectionView SystemTypesLcv { get; private set; }
    public ListCollectionView SystemClassificationLcv { get; private set; }

    public bool ShowErrorMessage
    {
      get { return PropertyValue<bool>(() => ShowErrorMessage); }
      set { SetPropertyValue(() => ShowErrorMessage, value); }  
    }

    public string ErrorMessage
    {
      get { return PropertyValue<string>(() => ErrorMessage); }
      set { SetPropertyValue(() => ErrorMessage, value); }
    }
    #endregion

    #region Public Methods
    public void Dispose()
    {
      UnRegisterEvents();
    }

    /// <summary>
    /// The changes of the rows edited, added or marked deleted, those the filter hides too.
    /// </summary>
    public List<Features.Common.SystemTypeChange> GetChanges()
    {
      return systemTypeItems.Where(i => i.IsEdited || i.IsNew || i.IsDeleted).Select(i => i.GetChange()).ToList();
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// A row is visible when FilterList reports its classification flag as active; a null item is
    /// hidden.
    /// </summary>
    bool SystemListItemVisible(object obj)
    {
      if (obj == null)
        return false;

      SystemTypeItemVM item = (SystemTypeItemVM)obj;
      return FilterList.isFilterItemActive(item.FilterId);
    }

    private void Remove(object obj)
    {
      SystemTypeItemVM item = (SystemTypeItemVM)obj;

      // The checks run in this order: a row already marked deleted is restored, so the command
      // also undoes; a new row is dropped from the list; a type used by systems is refused;
      // otherwise the row is marked deleted only if another type of its classification survives.
      if(item.IsDeleted)
      {
        item.IsDeleted = false;
      }
      else if(item.IsNew)
      {
        // The current position is moved off the row before removal, so the view does not point at
        // an item that is gone from its source.
        SystemTypesLcv.MoveCurrentToPrevious();
        systemTypeItems.Remove(item);
        SystemTypesLcv.RefreshSafe();
      }
      else if(item.ContainsSystems)
      {
        ErrorMessage = CRevString.localStr(72618, "The selected system type is in use and cannot be deleted.");
        // Setting the flag true and then false leaves it false, so the next error again produces a
        // false-to-true change for the view.
        ShowErrorMessage = true;
        ShowErrorMessage = false;
      }
      else if(IsSystemTypeRemovingAllowed(item.SystemType))
      {
        item.IsDeleted = true;
      }
      else
      {
        ErrorMessage = CRevString.localStr(72620, "The last system type for each system classification cannot be deleted.");
        ShowErrorMessage = true;
        ShowErrorMessage = false;
      }
    }

    /// <summary>
    /// Check whether another non-deleted system type exists for the same system classification.
    /// </summary>
    /// <param name="type">System type to exclude from count</param>
    private bool IsSystemTypeRemovingAllowed(MEPSystemType type)
    {
      int count = 0;
      foreach(var i in systemTypeItems)
      {
        // Counts over all rows, including rows hidden by the filter and new rows, but never rows
        // already marked deleted. For example, with two Supply Air types where one is marked
        // deleted, removing the other finds a count of 0 and is refused.
        if (i.SystemType.Id != type.Id && !i.IsDeleted && 
            i.SystemType.SystemClassification ==  type.SystemClassification)
        {
          count++;
        }
      }

      if (count > 0)
        return true;

      return false;
    }

    private void InitEvents(SystemTypeItemVM systemItem)
    {
      // UnRegisterEvents detaches these same ten handlers, so the two lists must stay in step.
      systemItem.CalculationModeList.CurrentChanged += CalculationModeList_CurrentChanged;
      systemItem.AbbrevationChanged += Item_AbbrevationChanged;
      systemItem.FluidChanged       += Item_FluidChanged;
      systemItem.TempereatureChanged += Item_TemperatureChanged;
      systemItem.NameValidation     += Item_NameChanged;   
      systemItem.WeightChanged      += Item_WeightChanged;
      systemItem.PatternChanged     += Item_PatternChanged;
      systemItem.MaterialChanged    += Item_MaterialChanged;
      systemItem.ColorOverridenChanged += Item_ColorOverridenChanged;
      systemItem.AskClassification  += Item_AskClassification;
    }

    private void UnRegisterEvents()
    {
      // Detaches from every row still in systemTypeItems, duplicates included.
      foreach(var item in systemTypeItems)
      {
        item.CalculationModeList.CurrentChanged -= CalculationModeList_CurrentChanged;
        item.AbbrevationChanged -= Item_AbbrevationChanged;
        item.FluidChanged       -= Item_FluidChanged;
        item.TempereatureChanged -= Item_TemperatureChanged;
        item.NameValidation     -= Item_NameChanged;
        item.WeightChanged      -= Item_WeightChanged;
        item.PatternChanged     -= Item_PatternChanged;
        item.MaterialChanged    -= Item_MaterialChanged;
        item.ColorOverridenChanged -= Item_ColorOverridenChanged;
        item.AskClassification  -= Item_AskClassification;
      }
    }

    private void Duplicate(object obj)
    {
      SystemTypeItemVM item = (SystemTypeItemVM)obj;
      string newName = CreateNewSystemTypeName(item.Name.ValueString);
      SystemTypeItemVM newItem = new SystemTypeItemVM(newName, item, allFluids,
                                                      linePatterns, materialItems);
      
      // The copy goes directly after its source, and the index is taken from the full list, not
      // from the filtered view.
      int index = systemTypeItems.IndexOf(item);
      
      InitEvents(newItem);
      
      // The copy shares its source's flag, so the filter shows or hides both together.
      if (usedClassifications.ContainsKey(item.SystemType.SystemClassification))
      {
        newItem.FilterId = usedClassifications[item.SystemType.SystemClassification];
      }

      systemTypeItems.Insert(index + 1, newItem);
      SystemTypesLcv.RefreshSafe();
      // Makes the new row the current one in the view.
      SystemTypesLcv.MoveCurrentTo(newItem);
    }
    
    private string CreateNewSystemTypeName(string oldName)
    {
      // If the helper returns the name unchanged, " 1" is appended instead; for example, "Hot
      // Water" becomes "Hot Water 1".
      string modifiedName = CRevString.increaseNumberEndOfStr(oldName);
      if (!modifiedName.Equals(oldName, StringComparison.Ordinal))
      {
        oldName = modifiedName;
      }
      else
      {
        oldName += " 1";
      }

      // Repeats until no row, deleted or hidden included, has exactly this name (an ordinal,
      // case-sensitive match); each round passes the name through the helper again.
      while(true)
      {
        var item = systemTypeItems.Where(
          i => (i.Name.Value == oldName)).FirstOrDefault();

        if (item == null)
          return oldName;

        oldName = CRevString.increaseNumberEndOfStr(oldName);
      }      
    }

    /// <summary>
    /// Copies the chosen calculation mode to every selected visible row by matching Id; a row with
    /// no matching entry keeps its current mode.
    /// </summary>
    void CalculationModeList_CurrentChanged(object sender, EventArgs e)
    {
      if (!InUse)
        return;

      if (!selfChange)
      {
        selfChange = true;
        // sender is the calculation-mode view of the row that changed.
        ListCollectionView lcv = (ListCollectionView)sender;
        SimpleItemVM current = (SimpleItemVM)lcv.CurrentItem;
        if (current == null)
        {
          selfChange = false;
          return;
        }

        foreach (SystemTypeItemVM item in SystemTypesLcv)
        {
          if (item.IsSelected)
          {
            foreach (SimpleItemVM mst in item.CalculationModeList)
            {
              if (mst.Id == current.Id)
              {
                // The handler is detached around MoveCurrentTo, so moving this row's current item
                // raises no nested call, in addition to the selfChange guard.
                item.CalculationModeList.CurrentChanged -= CalculationModeList_CurrentChanged;
                item.CalculationModeList.MoveCurrentTo(mst);
                item.CalculationModeList.CurrentChanged += CalculationModeList_CurrentChanged;
              }
            }
            // CheckEdited runs for each selected row even when no mode matched.
            item.CheckEdited();
          }
        }
        selfChange = false;
      }
    }

    /// <summary>
    /// Uses the same copy scheme for the line pattern: it matches by Id, takes only the first
    /// match, and skips rows whose PatternList is null.
    /// </summary>
    void Item_PatternChanged(SystemTypeItemVM item)
    {
      if (!InUse)
        return;

      if (!selfChange)
      {
        selfChange = true;

        SimpleItemVM current = (SimpleItemVM)item.PatternList.CurrentItem;
        if (current == null)
        {
          selfChange = false;
          return;
        }

        foreach (SystemTypeItemVM setVm in SystemTypesLcv)
        {
          if (setVm.IsSelected && setVm.PatternList != null)
          {
            foreach (SimpleItemVM pattern in setVm.PatternList)
            {
              if (pattern.Id == current.Id)
              {
                setVm.PatternList.MoveCurrentTo(pattern);
                break;
              }
            }
          }
        }
        selfChange = false;
      }
    }

    /// <summary>
    /// Uses the same copy scheme for the material, matching entries of each selected visible row's
    /// MaterialList by Id.
    /// </summary>
    void Item_MaterialChanged(SystemTypeItemVM item)
    {
      if (!InUse)
        return;

      if (!selfChange)
      {
        selfChange = true;

        SimpleItemVM current = (SimpleItemVM)item.MaterialList.CurrentItem;
        if (current == null)
        {
          selfChange = false;
          return;
        }

        foreach (SystemTypeItemVM setVm in SystemTypesLcv)
        {
          if (setVm.IsSelected && setVm.MaterialList != null)
          {
            foreach (SimpleItemVM pattern in setVm.MaterialList)
            {
              if (pattern.Id == current.Id)
              {
                setVm.MaterialList.MoveCurrentTo(pattern);
                break;
              }
            }
          }
        }
        selfChange = false;
      }
    }

    /// <summary>
    /// Uses the same copy scheme for the weight entry, skipping rows without a WeightList.
    /// </summary>
    void Item_WeightChanged(SystemTypeItemVM item)
    {
      if (!InUse)
        return;

      if (!selfChange)
      {
        selfChange = true;

        SimpleItemVM current = (SimpleItemVM)item.WeightList.CurrentItem;
        if(current == null)
        {
          selfChange = false;
          return;
        }

        foreach (SystemTypeItemVM setVm in SystemTypesLcv)
        {
          if(setVm.IsSelected && setVm.WeightList != null)
          {
            foreach (SimpleItemVM weight in setVm.WeightList)
            {
              if (weight.Id == current.Id)
              {
                setVm.WeightList.MoveCurrentTo(weight);
                break;
              }
            }
          }
        }
        selfChange = false;
      }
    }

    /// <summary>
    /// Copies the abbreviation text unchanged to every selected visible row; the source row is
    /// among them when it is selected.
    /// </summary>
    void Item_AbbrevationChanged(SystemTypeItemVM item)
    {
      if (!InUse)
        return;

      if (!selfChange)
      {
        selfChange = true;
        foreach (SystemTypeItemVM setVm in SystemTypesLcv)
        {
          if (setVm.IsSelected)
          {
            setVm.Abbreviation = item.Abbreviation;
          }
        }
        selfChange = false;
      }
    }

    /// <summary>
    /// Uses the same copy scheme for the fluid; rows whose FluidList is null are skipped.
    /// </summary>
    void Item_FluidChanged(SystemTypeItemVM item)
    {
      if (!InUse)
        return;

      if (!selfChange)
      {
        selfChange = true;

        SimpleItemVM current = (SimpleItemVM)item.FluidList.CurrentItem;
        if(current == null)
        {
          selfChange = false;
          return;
        }

        foreach (SystemTypeItemVM setVm in SystemTypesLcv)
        {
          if(setVm.IsSelected && setVm.FluidList != null)
          {
            foreach(SimpleItemVM fluid in setVm.FluidList)
            {
              if (fluid.Id == current.Id)
              {
                setVm.FluidList.MoveCurrentTo(fluid);
                break;
              }
            }
          }
        }
        
        selfChange = false;
      }
    }
    
    /// <summary>
    /// Temperatures are matched by value within 0.0001 instead of by Id, and the first close entry
    /// wins.
    /// </summary>
    void Item_TemperatureChanged(SystemTypeItemVM item)
    {
      if (!InUse)
        return;

      if (!selfChange)
      {
        selfChange = true;

        SimpleItemVM current = (SimpleItemVM)item.TemperatureList.CurrentItem;
        if (current == null)
        {
          selfChange = false;
          return;
        }

        foreach (SystemTypeItemVM setVm in SystemTypesLcv)
        {
          if (setVm.IsSelected && setVm.TemperatureList != null)
          {
            foreach (SimpleItemVM temp in setVm.TemperatureList)
            {
              if (Math.Abs(temp.ValueDouble - current.ValueDouble) < 0.0001)
              {
                setVm.TemperatureList.MoveCurrentTo(temp);
                break;
              }
            }
          }
        }

        selfChange = false;
      }
    }

    /// <summary>
    /// Copies the color-override flag, then calls CheckEdited so each row re-evaluates its edited
    /// state.
    /// </summary>
    void Item_ColorOverridenChanged(SystemTypeItemVM item)
    {
      if (!InUse)
        return;

      if (!selfChange)
      {
        selfChange = true;

        foreach (SystemTypeItemVM setVm in SystemTypesLcv)
        {
          if (setVm.IsSelected)
          {
            setVm.IsColorOverride = item.IsColorOverride;
            setVm.CheckEdited();
          }
        }
        selfChange = false;
      }
    }
   
    /// <summary>
    /// Returns false when this row's name appears on more than one visible row, comparing after
    /// trimming spaces and ignoring case; the row itself accounts for one match. For example, "Hot
    /// Water " and "hot water", both shown, give 2, so the result is false.
    /// </summary>
    bool Item_NameChanged(SystemTypeItemVM item)
    {
      if (!InUse)
        return true;

      int matchCount = 0;
      foreach (SystemTypeItemVM setVm in SystemTypesLcv)
      {
        string s1 = setVm.Name.ValueString.Trim(' ');
        string s2 = item.Name.ValueString.Trim(' ');

        if (s1.Equals(s2, StringComparison.CurrentCultureIgnoreCase))
        {
          matchCount++;
        }
      }

      if (matchCount > 1)
      {
        return false;
      }
      else
      {
        return true;
      }
    }

    /// <summary>
    /// Get all checked system classification types within SystemTypesLcv
    /// </summary>
    private List<int> GetSelectedSystemClassifications()
    {
      // Collects the distinct classification values, as ints, of selected visible rows that have a
      // system type.
      List<int> types = new List<int>();

      foreach(SystemTypeItemVM s in SystemTypesLcv)
      {
        if(s.IsSelected && s.SystemType != null)
        {
          int type = (int)s.SystemType.SystemClassification;
          if (!types.Contains(type))
            types.Add(type);
        }
      }

      return types;
    }

    /// <summary>
    /// Ask classification code 
    /// </summary>
    bool Item_AskClassification(SystemTypeItemVM item)
    {
      if (!InUse)
        return true;

      List<int> types = GetSelectedSystemClassifications();
      // With nothing selected, no selection is offered and false is returned.
      if(types.Count == 0)
        return false;

      CRevDocument doc = CRevDocument.get(document);
      // The row's current values seed the selection and receive the result through the ref
      // parameters.
      string cl = item.Classification.Classification;
      string cd = item.Classification.Class;
      string co = item.Classification.Code;
      string ty = item.Classification.Type;
      string ab = item.Classification.Abbreviation;

      CRevClassificationHandler.AdditionalErrorCodes error;
      bool res = CRevClassificationHandler.selectSystemClassification(doc, types, 
                                               ref cl, ref cd, ref co, ref ty, ref ab, out error);
      if (!res)
      {
        // Any other failure returns false without a message; only a missing active classification
        // shows one.
        if (error == CRevClassificationHandler.AdditionalErrorCodes.ErrorNoClassifications)
        {
          ErrorMessage = CRevString.localStr(71220, "There is no active classification available. Define active classification for the dataset.");
          ShowErrorMessage = true;
          ShowErrorMessage = false;
        }
        return false;
      }

      // set values
      item.Classification.Classification = cl;
      item.Classification.Class = cd;
      item.Classification.Code = co;
      item.Classification.Type = ty;
      item.Classification.Abbreviation = ab;

      // set to each selected system type
      foreach (SystemTypeItemVM setVm in SystemTypesLcv)
      {
        if (setVm.IsSelected)
        {
          // Each selected row, the source included, gets a new object built from the source's
          // values rather than a shared reference, and then re-checks its edited state.
          setVm.Classification = new SystemClassificationCodeItemVM(item.Classification);
          setVm.CheckEdited();
        }
      }
      return true;
    }
    #endregion
  }
}
