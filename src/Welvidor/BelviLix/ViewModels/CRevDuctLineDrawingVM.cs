/*
 * A line drawing choice whose window title is always "Duct Line Drawing"; the base class lists the
 * families' types.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// The duct line types.
    /// </summary>
    public class CRevDuctLineDrawingVM : CRevLineDrawingVM
    {
        public CRevDuctLineDrawingVM(Document document, List<Family> families) : base(document, families, "Duct Line Drawing")
        {
        }
    }
}
