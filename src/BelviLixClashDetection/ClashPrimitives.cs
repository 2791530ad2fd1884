namespace BelviLixClashDetection
{
    /// <summary>
    /// The native clash engine's primitives of an element, held through pointers only.
    /// </summary>
    internal struct ClashPrimitives { }
}
