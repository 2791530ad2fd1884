using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  /// <summary>
  /// The place of a diagram item: its corner (LocationRight, LocationUp) in diagram coordinates,
  /// its extent, and the direction its circuits leave it.
  /// </summary>
  public class ItemOrientation
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ItemOrientation"/> class, running down, drawn
    /// as placed
    /// </summary>
    public ItemOrientation()
    {
      this.DirectionY = -1;
      this.DrawingDirectionTransform = Transform.Identity;
    }

    /// <summary>
    /// Gets or sets the left edge
    /// </summary>
    public double LocationRight { get; set; }

    /// <summary>
    /// Gets or sets the bottom edge
    /// </summary>
    public double LocationUp { get; set; }

    /// <summary>
    /// Gets or sets the direction the circuits leave the item: -1 down, 1 up
    /// </summary>
    public int DirectionY { get; set; }

    /// <summary>
    /// Gets a value indicating whether the circuits leave the item upward
    /// </summary>
    public bool IsFlipped
    {
      get { return this.DirectionY > 0; }
    }

    /// <summary>
    /// Gets or sets the shift of the item right of its feeder
    /// </summary>
    public double OriginExtraShift { get; set; }

    /// <summary>
    /// Gets or sets the length along the item's bus
    /// </summary>
    public double AdjustedLength { get; set; }

    /// <summary>
    /// Gets or sets the height of the item
    /// </summary>
    public double AdjustedWidth { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the item is placed at its level
    /// </summary>
    public bool IsMovedToLevels { get; set; }

    /// <summary>
    /// Gets or sets the transformation from diagram coordinates to the view
    /// </summary>
    public Transform DrawingDirectionTransform { get; set; }

    /// <summary>
    /// The view point of a point in diagram coordinates
    /// </summary>
    public XYZ Point(double right, double up)
    {
      return this.DrawingDirectionTransform.OfPoint(new XYZ(right, up, 0));
    }
  }
}
