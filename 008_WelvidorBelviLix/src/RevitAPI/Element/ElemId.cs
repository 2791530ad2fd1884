using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Element
{
    /// <summary>
    /// Element id helpers that read and make ids as 64-bit values.
    /// </summary>
    public static class ElemId
    {
        public static long GetValue(ElementId id)
        {
            return id.Value;
        }
    }
}
