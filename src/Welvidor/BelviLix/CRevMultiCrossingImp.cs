using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The crossing of several segments in the direction the crossed element calls for: sideways
    /// in plan around a riser, up over anything else.
    /// </summary>
    public class CRevMultiCrossingImp : CRevCrossingImp
    {
        public CRevMultiCrossingImp(UIDocument uiDocument) : base(uiDocument)
        {
        }

        protected override bool multiple
        {
            get { return true; }
        }

        protected override bool vertical(Element crossed)
        {
            return !(crossed is MEPCurve curve && new CRevCurveElement(curve).isVertical());
        }
    }
}
