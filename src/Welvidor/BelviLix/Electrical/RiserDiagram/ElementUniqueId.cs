namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  /// <summary>
  /// The unique id of an element, empty when there is none
  /// </summary>
  public class ElementUniqueId
  {
    public ElementUniqueId(string uniqueId)
    {
      this.UniqueId = uniqueId ?? string.Empty;
    }

    /// <summary>
    /// Gets the unique id
    /// </summary>
    public string UniqueId { get; private set; }
  }
}
