/*
 * Orders schematic panels by name under the current culture, taking each panel's own name or its
 * feeder's name as the sorting key chooses.
 */
using System;
using System.Collections.Generic;

namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  /// <summary>
  /// Orders schematic panels by their own or their feeder's name
  /// </summary>
  public class SchematicPanelComparer : IComparer<SchematicPanel>
  {
    private readonly SortingKey key;

    public SchematicPanelComparer(SortingKey key)
    {
      this.key = key;
    }

    public int Compare(SchematicPanel x, SchematicPanel y)
    {
      return string.Compare(this.NameOf(x), this.NameOf(y), StringComparison.CurrentCulture);
    }

    private string NameOf(SchematicPanel panel)
    {
      // A panel without a feeder gives null here, which string.Compare places before any name.
      return this.key == SortingKey.ByFeederPanelName ? panel.FeederPanel?.ElcPanel.Name : panel.ElcPanel.Name;
    }
  }
}
