namespace Magi
{
    /// <summary>
    /// The part classes of BelviLix's content that the code names, as an element's or its type's
    /// PartClassId parameter holds them; electrical parts are in the 200s (a generic distribution
    /// box is 211).
    /// </summary>
    public enum PartClassId
    {
        cpartclass_conduit = 201
    }
}
