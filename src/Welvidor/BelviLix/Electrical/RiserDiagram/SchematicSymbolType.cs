namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  /// <summary>
  /// What a schematic symbol stands for. A riser diagram symbol is the detail component type named
  /// like its symbol type; a product symbol is named like the product's type.
  /// </summary>
  public enum SchematicSymbolType
  {
    MainPanel,
    SubPanelParent,
    SubPanelChildOnly,
    Transformer,
    Wire,
    Product
  }
}
