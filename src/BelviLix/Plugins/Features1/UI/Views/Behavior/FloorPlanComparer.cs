namespace BelviLix.Plugins.Features1.UI.Views.Behavior
{
    /// <summary>
    /// Orders views by name, naturally, so "Level 2" comes before "Level 10".
    /// </summary>
    public class FloorPlanComparer : SimpleItemStringOrderComparer
    {
    }
}
