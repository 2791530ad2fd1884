/*
 * Plain data holder that pairs a device list with an index and a main circuit element id.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Electrical.Element;

namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  public class PartialCircuit
  {
    public int SplitIndex;
    public ElementId MainCircuitId;
    /// <summary>
    /// Starts as an empty list, so devices can be added right after construction.
    /// </summary>
    public List<ElectricalDevice> Devices = new List<ElectricalDevice>();
  }
}
