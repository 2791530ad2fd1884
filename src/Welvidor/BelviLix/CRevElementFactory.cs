using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Makes BelviLix's element of a Revit element: a segment's is a curve element.
    /// </summary>
    public class CRevElementFactory
    {
        public static CRevElementFactory instance { get; } = new CRevElementFactory();

        public CRevDetailedElement createDetailedElement(Autodesk.Revit.DB.Element element)
        {
            return element is MEPCurve ? new CRevCurveElement(element) : new CRevDetailedElement(element);
        }
    }
}
