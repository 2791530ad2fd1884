using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A rule of a selection filter.
    /// </summary>
    public interface ICRevSelectionRule
    {
        bool allow(Element element);
    }
}
