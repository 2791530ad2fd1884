namespace CQpd
{
    /// <summary>
    /// The part class of a product in BelviLix's product data.
    /// </summary>
    public enum partClassId
    {
    }
}
