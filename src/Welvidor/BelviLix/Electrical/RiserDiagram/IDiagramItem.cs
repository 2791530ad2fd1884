using System.Collections.Generic;

namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  /// <summary>
  /// An item of a figure, placed by its orientation, with the items below it
  /// </summary>
  public interface IDiagramItem
  {
    /// <summary>
    /// Gets the place and extent of the item
    /// </summary>
    ItemOrientation Orientation { get; }

    /// <summary>
    /// Gets a value indicating whether items hang below this one
    /// </summary>
    bool HasSubItems { get; }

    /// <summary>
    /// Gets the items below this one
    /// </summary>
    IEnumerable<IDiagramItem> SubItems { get; }
  }
}
