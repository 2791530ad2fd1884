/*
 * Fixes the two choices of the CRevCrossingImp base: it takes several segments, and it goes
 * vertically for any crossed element.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The crossing of several segments that goes up.
    /// </summary>
    public class CRevMultiVerticalCrossingImp : CRevCrossingImp
    {
        public CRevMultiVerticalCrossingImp(UIDocument uiDocument) : base(uiDocument)
        {
        }

        protected override bool multiple
        {
            get { return true; }
        }

        protected override bool vertical(Element crossed)
        {
            return true;
        }
    }
}
