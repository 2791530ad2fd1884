/// <summary>
/// The head of BelviLix's native object arrays: the number of items they hold.
/// </summary>
public struct CObjArray
{
    public int numberOfItems;
}
