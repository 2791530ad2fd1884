using Autodesk.Revit.DB;
using Welvidor.BelviLix.Common.Element;

namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  public class SchematicSymbol : IElementBased
  {
    /// <summary>
    /// ApiElement and FamilySymbol hold the same object. A null symbol is not checked here.
    /// </summary>
    public SchematicSymbol(FamilySymbol familySymbol, SchematicSymbolType type)
    {
      this.ApiElement = familySymbol;
      this.FamilySymbol = familySymbol;
      this.Type = type;
    }

    /// <summary>
    /// Gets the API element
    /// </summary>
    public Autodesk.Revit.DB.Element ApiElement { get; }

    /// <summary>
    /// Gets the family symbol
    /// </summary>
    public FamilySymbol FamilySymbol { get; private set; }

    /// <summary>
    /// Gets the type
    /// </summary>
    public SchematicSymbolType Type { get; private set; }
  }
}
