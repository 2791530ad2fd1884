using System.Collections.Generic;

namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  /// <summary>
  /// Orders lists of schematic panels by their first panel
  /// </summary>
  public class SchematicPanelListComparer : IComparer<List<SchematicPanel>>
  {
    private readonly SchematicPanelComparer comparer;

    public SchematicPanelListComparer(SortingKey key)
    {
      this.comparer = new SchematicPanelComparer(key);
    }

    public int Compare(List<SchematicPanel> x, List<SchematicPanel> y)
    {
      return this.comparer.Compare(x[0], y[0]);
    }
  }
}
