/*
 * Hosts the system type manager for a document as two SystemTypeListVM instances, one for piping
 * and one for HVAC. Both share line pattern and material lists built once in the constructor. OK
 * is enabled only when no visible row in either list is invalid and at least one visible row is
 * edited or marked deleted. Clicking OK gathers both lists' changes and applies them in one call.
 * The color-change command only publishes a target and a flag for the view, and Dispose forwards
 * to both lists so their row handlers are detached.
 */
#region NameSpaces
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;

using Welvidor;
using Welvidor.WPFAPI.ViewModels;
using Welvidor.WPFAPI.ViewModels.Utils;
using Welvidor.WPFAPI.Utils;
using Welvidor.RevitAPI.Element;
#endregion

namespace Welvidor.BelviLix.ViewModels
{
  public class SystemTypeManagerVM : WindowVM, IDisposable
  {
    #region Constructor
    public SystemTypeManagerVM(Document doc, Domain domain)
    {
      // These lists are built once and shared by both lists, so both tabs offer the same entries.
      List<SimpleItemVM> patterns  = GetLinePatterItems(doc);
      List<SimpleItemVM> materials = GetMaterialItems(doc);

      PipingSystemTypes     = new SystemTypeListVM(doc, Domain.DomainPiping, patterns, materials);
      VentilationSystemTypes = new SystemTypeListVM(doc, Domain.DomainHvac, patterns, materials);

      OkButtonClickedCmd = new RelayCommand(OkClicked, CanOkClickedExecute);
      ColorChangeCmd = new RelayCommand(param => ColorChange(param));

      // Tab 0 is selected for the HVAC domain and tab 1 for any other; both lists are always
      // created whatever the domain.
      if (domain == Domain.DomainHvac)
        SelectedTab = 0;
      else
        SelectedTab = 1;
    }
    #endregion

    #region Public Properties
    [RestorableProperty(IsNested = true)]
    public SystemTypeListVM PipingSystemTypes { get; private set; }

    [RestorableProperty(IsNested = true)]
    public SystemTypeListVM VentilationSystemTypes { get; private set; }

    public RelayCommand OkButtonClickedCmd { get; private set; }
    public RelayCommand ColorChangeCmd { get; private set; }

    public bool ShowColorChange
    {
      get { return PropertyValue<bool>("ShowColorChange"); }
      set { SetPropertyValue<bool>("ShowColorChange", value); }
    }

    public int ShowColorChangeResult
    {
      get { return PropertyValue<int>("ShowColorChangeResult"); }
      set { SetPropertyValue<int>("ShowColorChangeResult", value); }
    }

    public object ShowColorChangeTarget
    {
      get { return PropertyValue<object>("ShowColorChangeTarget"); }
      set { SetPropertyValue<object>("ShowColorChangeTarget", value); }
    }

    public int SelectedTab
    {
      get { return PropertyValue<int>("SelectedTab"); }
      set { SetPropertyValue<int>("SelectedTab", value); }
    }
    #endregion

    #region Public Methods
    public void Dispose()
    {
      if (PipingSystemTypes != null)
      {
        PipingSystemTypes.Dispose();
      }

      if (VentilationSystemTypes != null)
      {
        VentilationSystemTypes.Dispose();
      }
    }

    public override void OnWindowLoaded()
    {
      base.OnWindowLoaded();
      // The filter lists are refreshed again once the window has loaded.
      PipingSystemTypes.FilterList.refresh();
      VentilationSystemTypes.FilterList.refresh();
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Get list of line patterns in SimpleItemVM.
    /// </summary>
    private List<SimpleItemVM> GetLinePatterItems(Document doc)
    {
      FilteredElementCollector collector = new FilteredElementCollector(doc);
      List<LinePatternElement> patterns = collector.OfClass(typeof(LinePatternElement)).Cast<LinePatternElement>().ToList();
      List<SimpleItemVM> sims = new List<SimpleItemVM>();

      foreach (LinePatternElement l in patterns)
      {
        SimpleItemVM sim = new SimpleItemVM(l.Name, ElemId.GetValue(l.Id));
        sims.Add(sim);
      }
      // The list is sorted before the placeholder is inserted, so "<No override>" with Id -1 stays
      // first.
      sims.Sort();

      //Add <No override> item
      SimpleItemVM s = new SimpleItemVM(CRevString.localStr(72630, "<No override>"), -1);
      sims.Insert(0, s);
      
      return sims;
    }

    /// <summary>
    /// Get materials from document as list of SimpleItemVM.
    /// </summary>
    private List<SimpleItemVM> GetMaterialItems(Document doc)
    {
      FilteredElementCollector collector = new FilteredElementCollector(doc);
      List<Element> linePattenElementList = collector.OfCategory(BuiltInCategory.OST_Materials).Cast<Element>().ToList();
      List<SimpleItemVM> materialVMs = new List<SimpleItemVM>();

      foreach (Element l in linePattenElementList)
      {
        SimpleItemVM sim = new SimpleItemVM(l.Name, ElemId.GetValue(l.Id));
        materialVMs.Add(sim);
      }
      materialVMs.Sort();

      //Add <No override> item
      SimpleItemVM s = new SimpleItemVM("-", -1);
      // Uses the same placeholder rule for materials: "-" with Id -1 goes in after sorting.
      materialVMs.Insert(0, s);
      return materialVMs;
    }

    private bool CanOkClickedExecute(object obj)
    {
      
      if (!InUse)
        return true;

      // Only rows passing each tab's filter are checked. An invalid row disables OK before any
      // edits are considered, so one invalid HVAC row with edited piping rows still gives false.
      foreach (SystemTypeItemVM st in PipingSystemTypes.SystemTypesLcv)
      {
        if (!st.IsValid)
        {
          return false;
        }
      }

      foreach (SystemTypeItemVM st in VentilationSystemTypes.SystemTypesLcv)
      {
        if (!st.IsValid)
        {
          return false;
        }
      }

      // With all rows valid, OK needs at least one visible row that is edited or marked deleted.
      foreach (SystemTypeItemVM st in PipingSystemTypes.SystemTypesLcv)
      {
        if (st.IsEdited || st.IsDeleted)
        {
          return true;
        }
      }

      foreach (SystemTypeItemVM st in VentilationSystemTypes.SystemTypesLcv)
      {
        if (st.IsEdited || st.IsDeleted)
        {
          return true;
        }
      }

      return false;
    }

    private void ColorChange(object obj)
    {
      // The target is set before the flag, so it is already in place when the flag's change is
      // seen.
      ShowColorChangeTarget = obj;
      ShowColorChange = true;
    }

    private void OkClicked(object obj)
    {
      List<Features.Common.SystemTypeChange> changes = PipingSystemTypes.GetChanges();
      changes.AddRange(VentilationSystemTypes.GetChanges());
      // The combined list holds the piping changes first, followed by the HVAC changes.
      Features.Common.SystemTypeChange.apply(changes);
    }
    #endregion
  }
}
