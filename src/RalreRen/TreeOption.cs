namespace RalreRen
{
    /// <summary>
    /// What a level of a filter tree stands for: the project, the category, the family or the system.
    /// </summary>
    public enum TreeOption
    {
        Project,
        Category,
        Family,
        System
    }
}
