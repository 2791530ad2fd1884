using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Welvidor.BelviLix.Electrical.Element;

namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  /// <summary>
  /// A device circuit of an ELV diagram: a wire from its panel's bus with the devices along it
  /// </summary>
  public class SchematicCircuit
  {
    /// <summary>
    /// Where each device is drawn along the circuit
    /// </summary>
    private readonly List<double> deviceLocations = new List<double>();

    /// <summary>
    /// Initializes a new instance of the <see cref="SchematicCircuit"/> class; its devices go from
    /// the lowest level up, in placing order on a level
    /// </summary>
    public SchematicCircuit(ElectricalSystem circuit)
    {
      this.Orientation = new ItemOrientation();
      this.SortedDeviceSet = circuit.Elements.OfType<FamilyInstance>().Select(i => new ElectricalDevice(i))
        .OrderBy(d => d.InstanceLevel?.ProjectElevation ?? 0).ThenBy(d => d.Instance.Id.Value).ToList();
    }

    /// <summary>
    /// Gets the place of the circuit on its panel's bus
    /// </summary>
    public ItemOrientation Orientation { get; private set; }

    /// <summary>
    /// Gets the devices in drawing order
    /// </summary>
    public List<ElectricalDevice> SortedDeviceSet { get; private set; }

    /// <summary>
    /// Places the circuit on the bus and its first device one gap away from it
    /// </summary>
    public void UpdateLocation(double right, double up, double gap)
    {
      this.Orientation.LocationRight = right;
      this.Orientation.LocationUp = up;
      this.deviceLocations.Clear();
      if (this.SortedDeviceSet.Count > 0)
      {
        this.deviceLocations.Add(up + this.Orientation.DirectionY * gap);
      }
    }

    /// <summary>
    /// Places each further device one gap beyond the one before, starting from the first
    /// </summary>
    public void ShiftDevicesByFirst(double gap)
    {
      if (this.deviceLocations.Count == 0)
      {
        return;
      }

      double first = this.deviceLocations[0];
      this.deviceLocations.Clear();
      for (int i = 0; i < this.SortedDeviceSet.Count; i++)
      {
        this.deviceLocations.Add(first + this.Orientation.DirectionY * i * gap);
      }
    }

    /// <summary>
    /// Draws the wire to the last device and each device's product symbol
    /// </summary>
    public void Draw(View view, Settings settings, ElementId wireFamilySymbolId)
    {
      if (this.deviceLocations.Count == 0)
      {
        return;
      }

      double right = this.Orientation.LocationRight;
      SchematicPanel.DrawWire(view, wireFamilySymbolId, this.Orientation.Point(right, this.Orientation.LocationUp), this.Orientation.Point(right, this.deviceLocations.Last()));
      for (int i = 0; i < this.deviceLocations.Count; i++)
      {
        SchematicSymbol symbol = settings.SchematicSymbols.SymbolByProduct(this.SortedDeviceSet[i].Instance.Symbol.Id);
        if (symbol != null)
        {
          view.Document.Create.NewFamilyInstance(this.Orientation.Point(right, this.deviceLocations[i]), symbol.FamilySymbol, view);
        }
      }
    }
  }
}
