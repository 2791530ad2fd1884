using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Electrical.Element;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  /// <summary>
  /// Schematic panel network
  /// </summary>
  public class ShematicPanelNetwork : IDiagramFigure
  {
    /// <summary>
    /// The main panel
    /// </summary>
    private SchematicPanel mainPanel;

    /// <summary>
    /// The connected panels
    /// </summary>
    private Dictionary<long, SchematicPanel> connectedPanels = new Dictionary<long, SchematicPanel>();

    /// <summary>
    /// The default settings
    /// </summary>
    private Settings defaultSettings;

    /// <summary>
    /// Initializes a new instance of the <see cref="ShematicPanelNetwork"/> class
    /// </summary>
    /// <param name="mainPanelElem">The main panel element</param>
    /// <param name="defaultSettingsIn">The default settings</param>
    public ShematicPanelNetwork(ElectricalPanel mainPanelElem, Settings defaultSettingsIn)
    {
      // The remaining constructor steps dereference the main panel, so a null panel must stop
      // construction here.
      if (mainPanelElem == null)
      {
        throw new ArgumentNullException("Main panel is null");
      }

      this.defaultSettings = defaultSettingsIn;
      this.mainPanel = new SchematicPanel(mainPanelElem);
      this.mainPanel.LayOutDefaultSettings = this.defaultSettings;
      // Symbols are assigned only for non-ELV diagrams. ELV diagrams get their symbols from
      // product types in SetSymbols instead.
      if (this.defaultSettings.ELVDiagramType == TypeOfELVSchematic.NotELVSchematic)
      {
        if (this.mainPanel.ElcPanel.PanelType == PartType.Transformer)
        {
          this.mainPanel.SchematicSymbol = this.defaultSettings.SchematicSymbols.SymbolByType(SchematicSymbolType.Transformer);
        }
        else
        {
          this.mainPanel.SchematicSymbol = this.defaultSettings.SchematicSymbols.SymbolByType(SchematicSymbolType.MainPanel);
        }
      }

      // Panels are keyed by their element id value, the same key AddToList uses. A panel reached a
      // second time makes Dictionary.Add throw ArgumentException.
      connectedPanels.Add(ElemId.GetValue(this.mainPanel.ElcPanel.Instance.Id), this.mainPanel);
      // The main panel alone occupies row 1 at the configured start point. The location passes
      // position sub panels from row 2 onward, relative to their feeders.
      NumberOfRows = 1;
      this.mainPanel.Orientation.LocationRight = this.defaultSettings.DefaultMainPanelStartX;
      this.mainPanel.Orientation.LocationUp = this.defaultSettings.DefaultMainPanelStartY;
      this.mainPanel.Row = 1;
      // Settings must be assigned before Build. Build must also run before SetSymbolsToPanel,
      // because the symbol choice depends on HasSubItems being filled.
      this.Build(this.mainPanel);
      // SetSymbols skips the main panel, so its wire type is assigned only here.
      this.mainPanel.WireFamilySymbolId = this.defaultSettings.WireFamilySymbolId;

      if (this.defaultSettings.ELVDiagramType == TypeOfELVSchematic.NotELVSchematic)
      {
        this.SetSymbolsToPanel();
      }

      this.HasExtraSlotsByPanelFlipShift = false;
    }

    /// <summary>
    /// Gets or sets the number of rows on the riser diagram
    /// </summary>
    public int NumberOfRows { get; set; }

    /// <summary>
    /// Gets the main panel on the riser diagram
    /// </summary>
    public SchematicPanel MainPanel
    {
      get
      {
        return this.mainPanel;
      }
    }

    /// <summary>
    /// Gets the items
    /// </summary>
    public IEnumerable<IDiagramItem> Items
    {
      get
      {
        // This is the live collection including the main panel, the same one AllPanels returns.
        return this.connectedPanels.Values;
      }
    }

    /// <summary>
    /// Gets the root item
    /// </summary>
    public IDiagramItem RootItem
    {
      get
      {
        return this.MainPanel;
      }
    }

    /// <summary>
    /// Gets or sets the origin extra shift
    /// </summary>
    public double OriginExtraShift { get; set; }

    /// <summary>
    /// Gets all panels include main panel
    /// </summary>
    public IEnumerable<SchematicPanel> AllPanels
    {
      get
      {
        return this.connectedPanels.Values;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether has extra slots by panel flip shift
    /// </summary>
    public bool HasExtraSlotsByPanelFlipShift { get; set; }

    /// <summary>
    /// Sets the IsMovedToLevels of Orientation of all panels
    /// </summary>
    /// <param name="isMoved">true if moved</param>
    public void SetMovedToLevels(bool isMoved)
    {
      foreach (SchematicPanel item in this.AllPanels)
      {
        item.Orientation.IsMovedToLevels = isMoved;
      }
    }

    /// <summary>
    /// Draws the items of the network
    /// </summary>
    /// <param name="view">The selected view</param>
    public void Draw(View view)
    {
      this.DrawNetWork(view);
    }

    /// <summary>
    /// Draws the main panel, the panels fed by it and brings the panel symbols to front
    /// </summary>
    /// <param name="view">The selected view</param>
    protected virtual void DrawNetWork(View view)
    {
      // The main panel has no feeder, so no supply line is drawn for it.
      this.mainPanel.Draw(view, this.mainPanel.Location, false);
      this.DrawByFeederPanels(view, this.mainPanel);
      this.BringPanelSymbolsToFront(view);
    }

    /// <summary>
    /// Divides the panels of the row by feeder names
    /// </summary>
    /// <param name="rowNumber">The row number</param>
    /// <returns>The dictionary contained list of panels</returns>
    public Dictionary<string, List<SchematicPanel>> PanelsForRowByFeeder(int rowNumber)
    {
      // Every panel in the requested row needs a FeederPanel. Row 1 holds only the main panel,
      // whose FeederPanel is never set here, so callers start from row 2.
      List<SchematicPanel> rowList = new List<SchematicPanel>();
      foreach (SchematicPanel panel in this.connectedPanels.Values)
      {
        if (panel.Row == rowNumber)
        {
          rowList.Add(panel);
        }
      }

      var feederPanels = new Dictionary<string, List<SchematicPanel>>();
      foreach (SchematicPanel item in rowList)
      {
        // Groups are keyed by feeder name. Two feeders with the same name share one group.
        if (!feederPanels.ContainsKey(item.FeederPanel.ElcPanel.Name))
        {
          List<SchematicPanel> items = new List<SchematicPanel>();
          feederPanels.Add(item.FeederPanel.ElcPanel.Name, items);
        }
      }

      var comarer = new SchematicPanelComparer(SortingKey.ByPanelName);
      // Panels are sorted by name before grouping, so each group's list comes out in name order.
      rowList.Sort(comarer);
      foreach (SchematicPanel item in rowList)
      {
        var panel = feederPanels[item.FeederPanel.ElcPanel.Name];
        panel.Add(item);
      }

      return feederPanels;
    }

    /// <summary>
    /// Gets panels divided by levels of the source dictionary values
    /// </summary>
    /// <param name="panelList">the list of sublist of panels</param>
    /// <returns>The dictionary contained list of panels</returns>
    public Dictionary<ElementId, List<SchematicPanel>> PanelsByLevels(List<SchematicPanel> panelList)
    {
      // Panels are grouped by level id. Within a group they keep the order of the input list.
      var levelPanels = new Dictionary<ElementId, List<SchematicPanel>>();
      foreach (SchematicPanel item in panelList)
      {
        if (!levelPanels.ContainsKey(item.InstanceLevel.Id))
        {
          List<SchematicPanel> items = new List<SchematicPanel>();
          levelPanels.Add(item.InstanceLevel.Id, items);
        }
      }

      foreach (SchematicPanel item in panelList)
      {
        var panel = levelPanels[item.InstanceLevel.Id];
        panel.Add(item);
      }

      return levelPanels;
    }

    /// <summary>
    /// Gets Bounding box for all elements on the riser diagram
    /// </summary>
    /// <param name="panel">The panel</param>
    /// <param name="bb">The Bounding box</param>
    /// <returns>result of getting</returns>
    public bool BoundingBoxDown(IDiagramItem panel, BoundingBoxUV bb)
    {
      // The box passed in is widened in place and must be seeded by the caller. Example: a panel
      // at (10, 5) with length 4 and width 2 stretches the box to at least U 14 and V 7. This
      // always returns true.
      double curMinU = bb.Min.U;
      double curMinV = bb.Min.V;
      double curMaxU = bb.Max.U;
      double curMaxV = bb.Max.V;

      if (panel.Orientation.LocationRight < curMinU)
      {
        curMinU = panel.Orientation.LocationRight;
      }

      if (panel.Orientation.LocationRight + panel.Orientation.AdjustedLength > curMaxU)
      {
        curMaxU = panel.Orientation.LocationRight + panel.Orientation.AdjustedLength;
      }

      if (panel.Orientation.LocationUp < curMinV)
      {
        curMinV = panel.Orientation.LocationUp;
      }

      if (panel.Orientation.LocationUp + panel.Orientation.AdjustedWidth > curMaxV)
      {
        curMaxV = panel.Orientation.LocationUp + panel.Orientation.AdjustedWidth;
      }

      bb.Min = new UV(curMinU, curMinV);
      bb.Max = new UV(curMaxU, curMaxV);
      if (panel.HasSubItems)
      {
        foreach (IDiagramItem subPanel in panel.SubItems)
        {
          this.BoundingBoxDown(subPanel, bb);
        }
      }

      return true;
    }

    /// <summary>
    /// Adds extra slots to the riser diagram panels due to feeder panels for the panels that was flipped
    /// </summary>
    /// <param name="defaultSettings"> The default settings</param>
    public void AddExtraSlots(Settings defaultSettings)
    {
      // A sub panel whose vertical direction differs from its feeder gives the feeder one extra
      // slot and is shifted right by one circuit gap. The slot count is assigned, not added, so
      // several flipped sub panels under one feeder still yield 1.
      List<SchematicPanel> changedFeeders = new List<SchematicPanel>();
      foreach (SchematicPanel panel in this.AllPanels)
      {
        // Check for Flip for Subpanels for Feeder
        if (panel.FeederPanel != null && panel.Orientation.DirectionY != panel.FeederPanel.Orientation.DirectionY)
        {
          panel.FeederPanel.PassingNmbOfExtraSolts = 1;
          panel.FeederPanel.NumberOfAllDownwardExtraSolts = 1;
          panel.Orientation.OriginExtraShift = defaultSettings.DefaultCircuitGap;
          changedFeeders.Add(panel.FeederPanel);
        }
      }

      // A feeder listed twice is harmless. CollectExtraSlots resets the handed-on count to 0, so a
      // second call adds nothing.
      foreach (SchematicPanel panel in changedFeeders)
      {
        this.CollectExtraSlots(panel);
      }

      // Order matters. Slots must be collected before lengths are computed, and lengths before
      // positions. Trimming reads the resulting LocationRight values.
      this.CalaculateSymbolLength();
      this.CalculateLocationRight();
      this.TrimPanelByLastCircuit();

      // This relies on enum ordering: every ELV diagram type ranks above NotELVSchematic.
      if (this.defaultSettings.ELVDiagramType > TypeOfELVSchematic.NotELVSchematic)
      {
        this.AddExtraSlotsByDeviceCircuitsForPanelShift();
        this.AddExtraSlotsByDeviceCircuitsForDeviceShift();
      }
    }

    /// <summary>
    /// Adds extra slots to the riser diagram panels due to SchematicCircuit for the panels that was flipped
    /// </summary>
    public void AddExtraSlotsByDeviceCircuitsForPanelShift()
    {
      // A panel with sub panels reserves one slot per circuit. A leaf keeps circuitCount slots and
      // passes circuitCount - 1 upward. Example: 3 circuits give 3 slots here and 2 passed. If the
      // leaf is flipped and one circuit is not, the counts become 4 and 3, and the feeder gets one
      // more directly.
      var changedPanels = new List<SchematicPanel>();
      foreach (SchematicPanel panel in this.AllPanels)
      {
        if (panel.ShemaCircuits != null && panel.ShemaCircuits.Count > 0)
        {
          if (panel.HasSubItems)
          {
            panel.PassingNmbOfExtraSolts = panel.ShemaCircuits.Count;
            panel.NumberOfAllDownwardExtraSolts = panel.ShemaCircuits.Count;
          }
          else
          {
            int circuitCount = panel.ShemaCircuits.Count;
            if (this.HasExtraSlotsByPanelFlipShift && panel.FeederPanel != null && panel.Orientation.IsFlipped)
            {
              bool isCommonOrientation = true;
              foreach (var item in panel.ShemaCircuits)
              {
                if (!item.Orientation.IsFlipped)
                {
                  isCommonOrientation = false;
                  break;
                }
              }

              if (!isCommonOrientation)
              {
                circuitCount++;
              }

              if (panel.FeederPanel != null)
              {
                panel.FeederPanel.PassingNmbOfExtraSolts = panel.FeederPanel.PassingNmbOfExtraSolts + 1;
                panel.FeederPanel.NumberOfAllDownwardExtraSolts = panel.FeederPanel.NumberOfAllDownwardExtraSolts + 1;
              }
            }

            // These assignments overwrite any counts set earlier by AddExtraSlots.
            panel.PassingNmbOfExtraSolts = circuitCount - 1;
            panel.NumberOfAllDownwardExtraSolts = circuitCount;
          }

          changedPanels.Add(panel);
        }
      }

      changedPanels.ForEach(this.CollectExtraSlotsByDeviceCircuits);
      this.CalaculateSymbolLength();
    }

    /// <summary>
    /// Adds extra slots to the riser diagram panels due to SchematicCircuit for the devices that were flipped
    /// </summary>
    public void AddExtraSlotsByDeviceCircuitsForDeviceShift()
    {
      var changedPanels = new List<SchematicPanel>();
      foreach (SchematicPanel panel in this.AllPanels)
      {
        if (panel.ShemaCircuits != null)
        {
          bool hasExtraSolutByFliping = false;
          foreach (var item in panel.ShemaCircuits)
          {
            // This holds only for a leaf with exactly one circuit that sits on a higher level than
            // its first sorted device. SortedDeviceSet must then hold at least one device. Such a
            // panel gets 2 slots, and its feeder gets 1 more.
            if (this.HasExtraSlotsByPanelFlipShift && !panel.HasSubItems && panel.ShemaCircuits.Count == 1 && panel.InstanceLevel.ProjectElevation > item.SortedDeviceSet[0].InstanceLevel.ProjectElevation)
            {
              hasExtraSolutByFliping = true;
              break;
            }
          }

          if (hasExtraSolutByFliping)
          {
            int circuitCount = panel.ShemaCircuits.Count;

            if (hasExtraSolutByFliping)
            {
              circuitCount++;
            }

            if (panel.FeederPanel != null)
            {
              panel.FeederPanel.PassingNmbOfExtraSolts = panel.FeederPanel.PassingNmbOfExtraSolts + 1;
              panel.FeederPanel.NumberOfAllDownwardExtraSolts = panel.FeederPanel.NumberOfAllDownwardExtraSolts + 1;
            }

            panel.PassingNmbOfExtraSolts = circuitCount;
            panel.NumberOfAllDownwardExtraSolts = circuitCount;
            changedPanels.Add(panel);
          }
        }
      }

      changedPanels.ForEach(this.CollectExtraSlotsByDeviceCircuits);
      this.CalaculateSymbolLength();
    }

    /// <summary>
    /// Calculates device locations
    /// </summary>
    public void UpdateDeviceCircuitLocation()
    {
      // AngleTo returns radians. Below 0.001 the draw direction is taken as the X axis, and panels
      // are then spread along LocationUp instead of LocationRight.
      if (this.defaultSettings.DefaultDrawDirection.AngleTo(XYZ.BasisX) < 0.001)
      {
        this.CalculateLocationRightForHorizontalDrawing();
      }
      else
      {
        this.CalculateLocationRight();
      }

      foreach (SchematicPanel panel in this.AllPanels)
      {
        if (panel.ShemaCircuits != null)
        {
          panel.UpdateDeviceCircuitLocation(this.defaultSettings);
        }
      }
    }

    /// <summary>
    /// Calculaes the adjusted length
    /// </summary>
    public void CalaculateSymbolLength()
    {
      foreach (SchematicPanel panel in this.AllPanels)
      {
        if (panel.HasSubItems || panel.NumberOfAllDownwardExtraSolts > 0)
        {
          // Example: 3 end panels, 2 extra slots and a gap of 2 give (3 + 2 - 1) * 2 = 8. A result
          // of 0 means a single slot, which falls back to one gap when there are several circuits,
          // otherwise to the symbol length.
          panel.Orientation.AdjustedLength = (panel.NumberOfAllDownwardEndPanels + panel.NumberOfAllDownwardExtraSolts - 1) * this.defaultSettings.DefaultCircuitGap;

          if (panel.Orientation.AdjustedLength == 0)
          {
            if (panel.ShemaCircuits != null && panel.ShemaCircuits.Count > 1)
            {
              panel.Orientation.AdjustedLength = this.defaultSettings.DefaultCircuitGap;
            }
            else
            {
              panel.Orientation.AdjustedLength = panel.SymbolLength;
            }
          }
        }
        else
        {
          panel.Orientation.AdjustedLength = panel.SymbolLength;
        }
      }
    }

    /// <summary>
    /// Calculates Location Right
    /// </summary>
    public void CalculateLocationRight()
    {
      // Rows are processed in ascending order, from 2 to NumberOfRows inclusive. Each row reads
      // feeder positions set in an earlier row.
      for (int i = 2; i < this.NumberOfRows + 1; i++)
      {
        var feederPanels = this.PanelsForRowByFeeder(i);

        var panelList = feederPanels.Values.ToList();

        var comarer = new SchematicPanelListComparer(SortingKey.ByFeederPanelName);

        panelList.Sort(comarer);
        foreach (var sortedListByPanelName in panelList)
        {
          var compare = new SchematicPanelComparer(SortingKey.ByPanelName);
          sortedListByPanelName.Sort(compare);
          // The first panel of a feeder group starts at the feeder's position plus its own flip
          // shift.
          sortedListByPanelName[0].Orientation.LocationRight = sortedListByPanelName[0].FeederPanel.Orientation.LocationRight + sortedListByPanelName[0].Orientation.OriginExtraShift;
          for (int j = 1; j < sortedListByPanelName.Count; j++)
          {
            double extraLength = 0;
            // The next panel sits one gap past the previous panel's length, and never less than
            // one gap away. Example with a gap of 2: after a panel at 10 with length 6 comes 18.
            // After a panel at 10 with length 1 comes 12.
            if (sortedListByPanelName[j - 1].Orientation.AdjustedLength < this.defaultSettings.DefaultCircuitGap)
            {
              extraLength = this.defaultSettings.DefaultCircuitGap;
            }
            else
            {
              extraLength = sortedListByPanelName[j - 1].Orientation.AdjustedLength + this.defaultSettings.DefaultCircuitGap;
            }

            sortedListByPanelName[j].Orientation.LocationRight = sortedListByPanelName[j - 1].Orientation.LocationRight + extraLength;
          }
        }
      }
    }

    /// <summary>
    /// Calculates locatoin right for horizontal drawing
    /// </summary>
    public void CalculateLocationRightForHorizontalDrawing()
    {
      for (int i = 2; i < this.NumberOfRows + 1; i++)
      {
        var feederPanels = this.PanelsForRowByFeeder(i);

        var panelList = feederPanels.Values.ToList();

        var comarer = new SchematicPanelListComparer(SortingKey.ByFeederPanelName);

        panelList.Sort(comarer);
        foreach (var sortedListByPanelName in panelList)
        {
          var compare = new SchematicPanelComparer(SortingKey.ByPanelName);
          sortedListByPanelName.Sort(compare);
          // This mirrors CalculateLocationRight along LocationUp. Offsets are subtracted, so
          // panels run downward.
          sortedListByPanelName[0].Orientation.LocationUp = sortedListByPanelName[0].FeederPanel.Orientation.LocationUp - sortedListByPanelName[0].Orientation.OriginExtraShift;
          for (int j = 1; j < sortedListByPanelName.Count; j++)
          {
            double extraLength = 0;
            if (sortedListByPanelName[j - 1].Orientation.AdjustedLength < this.defaultSettings.DefaultCircuitGap)
            {
              extraLength = this.defaultSettings.DefaultCircuitGap;
            }
            else
            {
              extraLength = sortedListByPanelName[j - 1].Orientation.AdjustedLength + this.defaultSettings.DefaultCircuitGap;
            }

            sortedListByPanelName[j].Orientation.LocationUp = sortedListByPanelName[j - 1].Orientation.LocationUp - extraLength;
          }
        }
      }
    }

    /// <summary>
    /// Trims the adjusted length of the panels to the last sub panel
    /// </summary>
    public void TrimPanelByLastCircuit()
    {
      foreach (var panel in this.connectedPanels.Values)
      {
        if (panel.HasSubItems)
        {
          double maxLength = 0;
          foreach (var subPanel in panel.SchematicSubPanels)
          {
            // This is the offset of the furthest sub panel from the feeder. An offset of 0 is
            // widened to one gap so the line stays visible.
            double realLength = subPanel.Orientation.LocationRight - panel.Orientation.LocationRight;

            if (realLength > maxLength)
            {
              maxLength = realLength;
            }

            if (maxLength == 0)
            {
              maxLength = this.defaultSettings.DefaultCircuitGap;
            }
          }

          // The panel is trimmed only when its length exceeds that offset by more than 0.9 gap.
          // Example with a gap of 2 and the last sub panel at 8: a length of 12 is cut to 8, while
          // 9 is kept.
          if (panel.Orientation.AdjustedLength > maxLength + this.defaultSettings.DefaultCircuitGap * 0.9)
          {
            panel.Orientation.AdjustedLength = maxLength;
          }
        }
      }
    }

    /// <summary>
    /// Sets drawing transformation
    /// </summary>
    /// <param name="transform">the drawinf transformation</param>
    public void SetDrawDirection(Transform transform)
    {
      foreach (SchematicPanel panel in this.connectedPanels.Values)
      {
        panel.Orientation.DrawingDirectionTransform = transform;
      }
    }

    /// <summary>
    /// Sets different symbols accordingly
    /// </summary>
    protected virtual void SetSymbolsToPanel()
    {
      this.SetSymbols();
    }
    
    /// <summary>
    /// Sets different symbols accordingly
    /// </summary>
    public void SetSymbols()
    {
      foreach (SchematicPanel panel in this.AllPanels)
      {
        // The main panel is skipped because its symbol is set in the constructor. Panels are
        // matched by Id64.
        if (panel.ElcPanel.Id64 != this.mainPanel.ElcPanel.Id64)
        {
          panel.WireFamilySymbolId = this.defaultSettings.WireFamilySymbolId;
          if (panel.HasSubItems)
          {
            if (this.defaultSettings.ELVDiagramType == TypeOfELVSchematic.NotELVSchematic)
            {
              if (panel.ElcPanel.PanelType == PartType.Transformer)
              {
                panel.SchematicSymbol = this.defaultSettings.SchematicSymbols.SymbolByType(SchematicSymbolType.Transformer);
              }
              else
              {
                panel.SchematicSymbol = this.defaultSettings.SchematicSymbols.SymbolByType(SchematicSymbolType.SubPanelParent);
              }
            }
            else
            {
              // ELV diagrams pick the symbol by the panel instance's family type.
              panel.SchematicSymbol = this.defaultSettings.SchematicSymbols.SymbolByProduct(panel.ElcPanel.Instance.Symbol.Id);
            }
          }
          else
          {
            if (this.defaultSettings.ELVDiagramType == TypeOfELVSchematic.NotELVSchematic)
            {
              if (panel.ElcPanel.PanelType == PartType.Transformer)
              {
                panel.SchematicSymbol = this.defaultSettings.SchematicSymbols.SymbolByType(SchematicSymbolType.Transformer);
              }
              else
              {
                panel.SchematicSymbol = this.defaultSettings.SchematicSymbols.SymbolByType(SchematicSymbolType.SubPanelChildOnly);
              }
            }
            else
            {
              panel.SchematicSymbol = this.defaultSettings.SchematicSymbols.SymbolByProduct(panel.ElcPanel.Instance.Symbol.Id);
            }
          }
        }
      }
    }

    /// <summary>
    /// Iterate through items and changes the sections.
    /// </summary>
    public void FlipDeviceCircuits()
    {
      foreach (SchematicPanel panel in this.AllPanels)
      {
        // The main panel has no feeder and is never flipped here.
        if (panel.FeederPanel != null && panel.Orientation.IsFlipped)
        {
          panel.FlipDeviceCircuits();
        }
      }
    }

    /// <summary>
    /// Shifts devices by first device
    /// </summary>
    public void ShiftDevicesByFirst()
    {
      foreach (SchematicPanel panel in this.AllPanels)
      {
        panel.ShiftDevicesByFirst();
      }
    }

    /// <summary>
    /// Draws the items of the feeder panels
    /// </summary>
    /// <param name="view">The selected view</param>
    /// <param name="feederPanel">the feeder panel</param>
    protected void DrawByFeederPanels(View view, SchematicPanel feederPanel)
    {
      // If there is more that 1 panel to be place on one panel, main supply are drawn only one time. This is done by a flag
      bool drawMainSupply = true;
      List<string> uniqueId = new List<string>();
      for (int i = 0; i < feederPanel.SchematicSubPanels.Count; i++)
      {
        // Sub panels fed by the same circuit share one supply line. Only the first one with a
        // given circuit unique id draws it.
        if (i > 0)
        {
          if (uniqueId.Contains(feederPanel.SchematicSubPanels[i].CircuitUniqueId.UniqueId))
          {
            drawMainSupply = false;
          }
          else
          {
            drawMainSupply = true;
          }
        }
        else
        {
          drawMainSupply = true;
        }

        feederPanel.SchematicSubPanels[i].Draw(view, feederPanel.SchematicSubPanels[i].Location, drawMainSupply);
        uniqueId.Add(feederPanel.SchematicSubPanels[i].CircuitUniqueId.UniqueId);
        if (feederPanel.HasSubItems)
        {
          // Depth-first: each sub panel's own children are drawn before its next sibling.
          this.DrawByFeederPanels(view, feederPanel.SchematicSubPanels[i]);
        }
      }
    }

    /// <summary>
    /// Brings TwoD panel symbols to front
    /// </summary>
    /// <param name="view">the view</param>
    protected void BringPanelSymbolsToFront(View view)
    {
      // This runs after all drawing so panel symbols end up above the wires drawn later.
      foreach (SchematicPanel panel in this.connectedPanels.Values)
      {
        // An empty id means no 2D symbol was placed for this panel. Only detail components are
        // reordered.
        if (!string.IsNullOrEmpty(panel.TwoDSymbolInstanceId.UniqueId))
        {
          Autodesk.Revit.DB.Element trgElement = view.Document.GetElement(panel.TwoDSymbolInstanceId.UniqueId);
          if (trgElement != null && ElemId.GetCategoryValue(trgElement.Category.Id) == (int)BuiltInCategory.OST_DetailComponents)
          {
            DetailElementOrderUtils.BringToFront(view.Document, view, trgElement.Id);
          }
        }
      }
    }

    /// <summary>
    /// Collects the extra slots
    /// </summary>
    /// <param name="schPnl">the schematic panel</param>
    private void CollectExtraSlots(SchematicPanel schPnl)
    {
      // Extra slots are handed up through every ancestor to the main panel. Only ancestors with
      // more than one sub panel widen their own span. Each panel's passed count is zeroed after
      // the handoff, so a repeat call adds nothing.
      if (schPnl.FeederPanel != null)
      {
        if (schPnl.FeederPanel.SchematicSubPanels.Count > 1)
        {
          schPnl.FeederPanel.NumberOfAllDownwardExtraSolts += schPnl.PassingNmbOfExtraSolts;
        }

        schPnl.FeederPanel.PassingNmbOfExtraSolts += schPnl.PassingNmbOfExtraSolts;
        schPnl.PassingNmbOfExtraSolts = 0;
        this.CollectExtraSlots(schPnl.FeederPanel);
      }
    }

    /// <summary>
    /// Collects the extra slots
    /// </summary>
    /// <param name="schPnl">the schematic panel</param>
    private void CollectExtraSlotsByDeviceCircuits(SchematicPanel schPnl)
    {
      // Unlike CollectExtraSlots, every ancestor that has any sub panel widens its span.
      if (schPnl.FeederPanel != null)
      {
        if (schPnl.FeederPanel.SchematicSubPanels.Count > 0)
        {
          schPnl.FeederPanel.NumberOfAllDownwardExtraSolts += schPnl.PassingNmbOfExtraSolts;
        }

        if (schPnl.FeederPanel != null)
        {
          schPnl.FeederPanel.PassingNmbOfExtraSolts += schPnl.PassingNmbOfExtraSolts;
          schPnl.PassingNmbOfExtraSolts = 0;
        }

        this.CollectExtraSlotsByDeviceCircuits(schPnl.FeederPanel);
      }
    }

    /// <summary>
    /// Builds all figures
    /// </summary>
    /// <param name="oneNodePanel">The panel</param>
    protected virtual void Build(SchematicPanel oneNodePanel)
    {
      this.BuildPanelNetWork(oneNodePanel);
    }

    /// <summary>
    /// Builds all figures
    /// </summary>
    /// <param name="oneNodePanel">The panel</param>
    /// <returns>result of building</returns>
    protected bool BuildPanelNetWork(SchematicPanel oneNodePanel)
    {
      // A null SubPanels list marks a leaf.
      if (oneNodePanel.ElcPanel.SubPanels == null)
      {
        return true;
      }

      foreach (ElectricalPanel subPanel in oneNodePanel.ElcPanel.SubPanels)
      {
        // Each sub panel is checked against the main panel's type, not its direct parent's.
        if (IsAllowToAddPanel(this.mainPanel.ElcPanel, subPanel))
        {
          SchematicPanel subPnl = new SchematicPanel(subPanel);
          // The feeder link and registration happen before recursion. A panel that feeds back into
          // the tree throws on the duplicate key instead of recursing forever.
          this.AddToList(subPnl, oneNodePanel);
          oneNodePanel.SchematicSubPanels.Add(subPnl);
          this.BuildPanelNetWork(subPnl);
        }
      }

      return true;
    }

    /// <summary>
    /// Adds the panel to the list
    /// </summary>
    /// <param name="subPnl">The panel wich to be added</param>
    /// <param name="parentPanel">The feeder panel</param>
    protected void AddToList(SchematicPanel subPnl, SchematicPanel parentPanel)
    {
      subPnl.LayOutDefaultSettings = this.defaultSettings;
      subPnl.FeederPanel = parentPanel;
      if (subPnl.Row > this.NumberOfRows)
      {
        this.NumberOfRows = subPnl.Row;
      }

      this.connectedPanels.Add(ElemId.GetValue(subPnl.ElcPanel.Instance.Id), subPnl);
    }

    /// <summary>
    /// Checks whether the sub panel may be added under the parent panel
    /// </summary>
    /// <param name="parentPanel">The parent panel</param>
    /// <param name="subPanel">The sub panel</param>
    /// <returns>true if the sub panel may be added</returns>
    public static bool IsAllowToAddPanel(ElectricalPanel parentPanel, ElectricalPanel subPanel)
    {
      if (parentPanel == null)
      {
        return false;
      }

      if (subPanel == null)
      {
        return false;
      }

      // Panels of type OtherPanel may feed only OtherPanel. Any other parent accepts only sub
      // panels supported for calculation.
      if (parentPanel.PanelType == PartType.OtherPanel && subPanel.PanelType != PartType.OtherPanel)
      {
        return false;
      }

      if (parentPanel.PanelType != PartType.OtherPanel && !subPanel.IsSupportedPanelTypeForCalculation)
      {
        return false;
      }

      return true;
    }
  }
}
