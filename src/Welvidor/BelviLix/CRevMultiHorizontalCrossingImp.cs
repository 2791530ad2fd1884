using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The crossing of several segments that goes sideways in plan.
    /// </summary>
    public class CRevMultiHorizontalCrossingImp : CRevCrossingImp
    {
        public CRevMultiHorizontalCrossingImp(UIDocument uiDocument) : base(uiDocument)
        {
        }

        protected override bool multiple
        {
            get { return true; }
        }

        protected override bool vertical(Element crossed)
        {
            return false;
        }
    }
}
