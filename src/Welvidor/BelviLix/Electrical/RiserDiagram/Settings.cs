using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  /// <summary>
  /// The layout settings of a riser or ELV diagram, in feet of the drafting view, and the symbols,
  /// wire and text types of the document that it is drawn with
  /// </summary>
  public class Settings
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Settings"/> class with the document's symbols
    /// and its first text note type; the diagram runs down from (0, 0)
    /// </summary>
    public Settings(Document document, TypeOfELVSchematic diagramType)
    {
      this.ELVDiagramType = diagramType;
      this.SchematicSymbols = new SchematicSymbolSet(document);
      this.WireFamilySymbolId = this.SchematicSymbols.SymbolByType(SchematicSymbolType.Wire)?.FamilySymbol.Id ?? ElementId.InvalidElementId;
      this.TextNoteTypeId = new FilteredElementCollector(document).OfClass(typeof(TextNoteType)).FirstElementId();
      this.DefaultCircuitGap = 2.0;
      this.DefaultRowGap = 6.0;
      this.DefaultSymbolLength = 1.0;
      this.DefaultSymbolWidth = 1.0;
      this.DefaultDrawDirection = XYZ.BasisY.Negate();
    }

    /// <summary>
    /// Gets or sets the kind of diagram
    /// </summary>
    public TypeOfELVSchematic ELVDiagramType { get; set; }

    /// <summary>
    /// Gets the symbols
    /// </summary>
    public SchematicSymbolSet SchematicSymbols { get; private set; }

    /// <summary>
    /// Gets or sets the line-based detail type wires are drawn with; without one, detail lines
    /// </summary>
    public ElementId WireFamilySymbolId { get; set; }

    /// <summary>
    /// Gets or sets the text note type of the names, invalid for none
    /// </summary>
    public ElementId TextNoteTypeId { get; set; }

    /// <summary>
    /// Gets or sets where the next main panel starts
    /// </summary>
    public double DefaultMainPanelStartX { get; set; }

    /// <summary>
    /// Gets or sets the height of the main panels
    /// </summary>
    public double DefaultMainPanelStartY { get; set; }

    /// <summary>
    /// Gets or sets the gap between two slots of a bus
    /// </summary>
    public double DefaultCircuitGap { get; set; }

    /// <summary>
    /// Gets or sets the gap between two rows of panels
    /// </summary>
    public double DefaultRowGap { get; set; }

    /// <summary>
    /// Gets or sets the length of a panel symbol
    /// </summary>
    public double DefaultSymbolLength { get; set; }

    /// <summary>
    /// Gets or sets the height of a panel symbol
    /// </summary>
    public double DefaultSymbolWidth { get; set; }

    /// <summary>
    /// Gets or sets the direction the rows of panels follow
    /// </summary>
    public XYZ DefaultDrawDirection { get; set; }
  }
}
