namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  /// <summary>
  /// The name schematic panels sort by
  /// </summary>
  public enum SortingKey
  {
    ByPanelName,
    ByFeederPanelName
  }
}
