using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  /// <summary>
  /// Is a collection of figures
  /// </summary>
  public class Diagram : IDiagram
  {
    /// <summary>
    /// The figures
    /// </summary>
    private List<IDiagramFigure> figures = new List<IDiagramFigure>();

    /// <summary>
    /// Initializes a new instance of the <see cref="Diagram"/> class
    /// </summary>
    public Diagram()
    {
    }

    /// <summary>
    /// Gets the figures
    /// </summary>
    public IEnumerable<IDiagramFigure> Figures
    {
      get
      {
        return this.figures;
      }
    }

    /// <summary>
    /// Adds a new figure to the figures
    /// </summary>
    /// <param name="f">The figure</param>
    public void AddFigure(IDiagramFigure f)
    {
      // Figures are drawn in the order they were added.
      this.figures.Add(f);
    }

    /// <summary>
    /// Reset the figures
    /// </summary>
    public void ResetFigures()
    {
      // Only the list is emptied. Elements already drawn in a view stay.
      this.figures.Clear();
    }

    /// <summary>
    /// Draws the figures to the view
    /// </summary>
    /// <param name="v">The selected view</param>
    public void Draw(View v)
    {
      // Each figure draws itself, so later figures are placed after earlier ones.
      foreach (IDiagramFigure f in this.Figures)
      {
        f.Draw(v);
      }
    }
  }
}
