using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Electrical.Element;

namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  /// <summary>
  /// A panel of a riser or ELV diagram: a symbol with the panel's name, the supply from its feeder's
  /// bus and its own bus, where sub panels and, in an ELV diagram, device circuits hang in slots
  /// one circuit gap apart
  /// </summary>
  public class SchematicPanel : IDiagramItem
  {
    /// <summary>
    /// The layout settings
    /// </summary>
    private Settings layOutDefaultSettings;

    /// <summary>
    /// The feeder panel
    /// </summary>
    private SchematicPanel feederPanel;

    /// <summary>
    /// Initializes a new instance of the <see cref="SchematicPanel"/> class
    /// </summary>
    /// <param name="elcPanel">The panel of the model</param>
    public SchematicPanel(ElectricalPanel elcPanel)
    {
      this.ElcPanel = elcPanel;
      this.Orientation = new ItemOrientation();
      this.SchematicSubPanels = new List<SchematicPanel>();
      this.CircuitUniqueId = new ElementUniqueId(elcPanel.FeederCircuit?.UniqueId);
      this.TwoDSymbolInstanceId = new ElementUniqueId(null);
      this.WireFamilySymbolId = ElementId.InvalidElementId;
    }

    /// <summary>
    /// Gets the panel of the model
    /// </summary>
    public ElectricalPanel ElcPanel { get; private set; }

    /// <summary>
    /// Gets the place of the panel
    /// </summary>
    public ItemOrientation Orientation { get; private set; }

    /// <summary>
    /// Gets or sets the row, 1 for the main panel
    /// </summary>
    public int Row { get; set; }

    /// <summary>
    /// Gets or sets the symbol, null for none
    /// </summary>
    public SchematicSymbol SchematicSymbol { get; set; }

    /// <summary>
    /// Gets or sets the line-based detail type of the panel's wires
    /// </summary>
    public ElementId WireFamilySymbolId { get; set; }

    /// <summary>
    /// Gets the panels fed by this one
    /// </summary>
    public List<SchematicPanel> SchematicSubPanels { get; private set; }

    /// <summary>
    /// Gets the device circuits of an ELV diagram; null in a riser diagram
    /// </summary>
    public List<SchematicCircuit> ShemaCircuits { get; private set; }

    /// <summary>
    /// Gets the unique id of the circuit feeding the panel
    /// </summary>
    public ElementUniqueId CircuitUniqueId { get; private set; }

    /// <summary>
    /// Gets the unique id of the drawn symbol, empty before drawing
    /// </summary>
    public ElementUniqueId TwoDSymbolInstanceId { get; private set; }

    /// <summary>
    /// Gets or sets the extra slots still to hand on to the feeders
    /// </summary>
    public int PassingNmbOfExtraSolts { get; set; }

    /// <summary>
    /// Gets or sets the extra slots of the bus besides one per end panel
    /// </summary>
    public int NumberOfAllDownwardExtraSolts { get; set; }

    /// <summary>
    /// Gets or sets the layout settings; an ELV diagram takes the panel's device circuits with them
    /// </summary>
    public Settings LayOutDefaultSettings
    {
      get
      {
        return this.layOutDefaultSettings;
      }

      set
      {
        this.layOutDefaultSettings = value;
        this.Orientation.AdjustedWidth = value.DefaultSymbolWidth;
        if (value.ELVDiagramType != TypeOfELVSchematic.NotELVSchematic)
        {
          this.ShemaCircuits = this.ElcPanel.DeviceCircuits.Select(c => new SchematicCircuit(c)).ToList();
        }
      }
    }

    /// <summary>
    /// Gets or sets the feeder panel; the panel takes the row below it. Set the settings first.
    /// </summary>
    public SchematicPanel FeederPanel
    {
      get
      {
        return this.feederPanel;
      }

      set
      {
        this.feederPanel = value;
        this.Row = value.Row + 1;
        this.Orientation.LocationUp = value.Orientation.LocationUp - this.layOutDefaultSettings.DefaultRowGap;
      }
    }

    /// <summary>
    /// Gets the level of the panel
    /// </summary>
    public Level InstanceLevel
    {
      get { return this.ElcPanel.Instance.Document.GetElement(this.ElcPanel.Instance.LevelId) as Level; }
    }

    /// <summary>
    /// Gets a value indicating whether the panel feeds sub panels
    /// </summary>
    public bool HasSubItems
    {
      get { return this.SchematicSubPanels.Count > 0; }
    }

    /// <summary>
    /// Gets the sub panels
    /// </summary>
    public IEnumerable<IDiagramItem> SubItems
    {
      get { return this.SchematicSubPanels; }
    }

    /// <summary>
    /// Gets the number of panels without sub panels below this one; 0 for such a panel itself
    /// </summary>
    public int NumberOfAllDownwardEndPanels
    {
      get { return this.SchematicSubPanels.Sum(p => p.HasSubItems ? p.NumberOfAllDownwardEndPanels : 1); }
    }

    /// <summary>
    /// Gets the length of the panel symbol
    /// </summary>
    public double SymbolLength
    {
      get { return this.layOutDefaultSettings.DefaultSymbolLength; }
    }

    /// <summary>
    /// Gets the view point of the panel's corner
    /// </summary>
    public XYZ Location
    {
      get { return this.Orientation.Point(this.Orientation.LocationRight, this.Orientation.LocationUp); }
    }

    /// <summary>
    /// Gets the height of the bus, at the side the circuits leave
    /// </summary>
    private double BusUp
    {
      get { return this.Orientation.LocationUp + (this.Orientation.IsFlipped ? this.Orientation.AdjustedWidth : 0); }
    }

    /// <summary>
    /// Draws the supply line from the feeder's bus, the symbol, the name, the bus and the device
    /// circuits
    /// </summary>
    /// <param name="view">The selected view</param>
    /// <param name="location">Where the symbol goes</param>
    /// <param name="drawMainSupply">Whether to draw the supply line</param>
    public void Draw(View view, XYZ location, bool drawMainSupply)
    {
      double right = this.Orientation.LocationRight;
      double up = this.Orientation.LocationUp;
      if (drawMainSupply && this.FeederPanel != null)
      {
        double feederBus = this.FeederPanel.BusUp;
        double edge = feederBus > up ? up + this.Orientation.AdjustedWidth : up;
        DrawWire(view, this.WireFamilySymbolId, this.Orientation.Point(right, feederBus), this.Orientation.Point(right, edge));
      }

      if (this.SchematicSymbol != null)
      {
        FamilyInstance symbol = view.Document.Create.NewFamilyInstance(location, this.SchematicSymbol.FamilySymbol, view);
        this.TwoDSymbolInstanceId = new ElementUniqueId(symbol.UniqueId);
      }

      if (this.layOutDefaultSettings.TextNoteTypeId != ElementId.InvalidElementId)
      {
        TextNote.Create(view.Document, view.Id, this.Orientation.Point(right + this.SymbolLength, up + this.Orientation.AdjustedWidth), this.ElcPanel.Name, this.layOutDefaultSettings.TextNoteTypeId);
      }

      if (this.HasSubItems || (this.ShemaCircuits != null && this.ShemaCircuits.Count > 0))
      {
        DrawWire(view, this.WireFamilySymbolId, this.Orientation.Point(right, this.BusUp), this.Orientation.Point(right + this.Orientation.AdjustedLength, this.BusUp));
      }

      this.ShemaCircuits?.ForEach(c => c.Draw(view, this.layOutDefaultSettings, this.WireFamilySymbolId));
    }

    /// <summary>
    /// Turns the device circuits the way the panel runs
    /// </summary>
    public void FlipDeviceCircuits()
    {
      this.ShemaCircuits?.ForEach(c => c.Orientation.DirectionY = this.Orientation.DirectionY);
    }

    /// <summary>
    /// Places the devices of each circuit from its first device on
    /// </summary>
    public void ShiftDevicesByFirst()
    {
      this.ShemaCircuits?.ForEach(c => c.ShiftDevicesByFirst(this.layOutDefaultSettings.DefaultCircuitGap));
    }

    /// <summary>
    /// Places the device circuits in the last slots of the bus, one gap apart
    /// </summary>
    /// <param name="settings">The layout settings</param>
    public void UpdateDeviceCircuitLocation(Settings settings)
    {
      int count = this.ShemaCircuits.Count;
      for (int i = 0; i < count; i++)
      {
        double right = this.Orientation.LocationRight + this.Orientation.AdjustedLength - (count - 1 - i) * settings.DefaultCircuitGap;
        this.ShemaCircuits[i].UpdateLocation(right, this.BusUp, settings.DefaultCircuitGap);
      }
    }

    /// <summary>
    /// Draws a wire as the line-based detail type, or as a detail line without one
    /// </summary>
    internal static void DrawWire(View view, ElementId wireFamilySymbolId, XYZ start, XYZ end)
    {
      Line line = Line.CreateBound(start, end);
      FamilySymbol wire = view.Document.GetElement(wireFamilySymbolId) as FamilySymbol;
      if (wire != null)
      {
        view.Document.Create.NewFamilyInstance(line, wire, view);
      }
      else
      {
        view.Document.Create.NewDetailCurve(view, line);
      }
    }
  }
}
