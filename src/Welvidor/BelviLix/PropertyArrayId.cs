namespace Welvidor.BelviLix
{
    /// <summary>
    /// Property arrays of a project.
    /// </summary>
    public enum PropertyArrayId
    {
        Levels, SectionConditions, ConditionSets, BelviLixViewInfoId, BelviLixProjectInfoId
    }
}
