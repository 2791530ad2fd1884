namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  /// <summary>
  /// The kind of diagram; ELV kinds rank above NotELVSchematic
  /// </summary>
  public enum TypeOfELVSchematic
  {
    NotELVSchematic,
    ELVSchematic
  }
}
