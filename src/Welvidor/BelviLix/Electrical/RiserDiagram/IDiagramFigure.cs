using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  /// <summary>
  /// A figure of a diagram, which draws itself
  /// </summary>
  public interface IDiagramFigure
  {
    /// <summary>
    /// Draws the figure to the view
    /// </summary>
    /// <param name="view">The selected view</param>
    void Draw(View view);
  }
}
