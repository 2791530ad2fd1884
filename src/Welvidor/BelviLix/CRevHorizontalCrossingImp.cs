using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The crossing of one segment that goes sideways in plan.
    /// </summary>
    public class CRevHorizontalCrossingImp : CRevCrossingImp
    {
        public CRevHorizontalCrossingImp(UIDocument uiDocument) : base(uiDocument)
        {
        }

        protected override bool multiple
        {
            get { return false; }
        }

        protected override bool vertical(Element crossed)
        {
            return false;
        }
    }
}
