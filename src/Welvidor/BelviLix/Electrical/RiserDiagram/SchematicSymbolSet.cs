using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  /// <summary>
  /// The detail component types of a document that diagrams draw with
  /// </summary>
  public class SchematicSymbolSet
  {
    private readonly Document document;

    private readonly List<FamilySymbol> symbols;

    public SchematicSymbolSet(Document document)
    {
      this.document = document;
      this.symbols = new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_DetailComponents).Cast<FamilySymbol>().ToList();
    }

    /// <summary>
    /// The symbol of the type, named like it, or null
    /// </summary>
    public SchematicSymbol SymbolByType(SchematicSymbolType type)
    {
      return this.Find(type.ToString(), type);
    }

    /// <summary>
    /// The symbol of a product type, named like it, or null
    /// </summary>
    public SchematicSymbol SymbolByProduct(ElementId productTypeId)
    {
      Autodesk.Revit.DB.Element product = this.document.GetElement(productTypeId);
      return product == null ? null : this.Find(product.Name, SchematicSymbolType.Product);
    }

    private SchematicSymbol Find(string name, SchematicSymbolType type)
    {
      FamilySymbol symbol = this.symbols.FirstOrDefault(s => s.Name == name);
      return symbol == null ? null : new SchematicSymbol(symbol, type);
    }
  }
}
