using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  /// <summary>
  /// A diagram: figures drawn into a view
  /// </summary>
  public interface IDiagram
  {
    /// <summary>
    /// Adds a new figure to the figures
    /// </summary>
    /// <param name="f">The figure</param>
    void AddFigure(IDiagramFigure f);

    /// <summary>
    /// Draws the figures to the view
    /// </summary>
    /// <param name="v">The selected view</param>
    void Draw(View v);
  }
}
