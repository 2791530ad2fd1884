/*
 * Specializes CRevLineDrawingVM for wire lines, handing the document, the families and the fixed
 * text "Wire Line Drawing" to its base.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// The wire line types.
    /// </summary>
    public class CRevWireLineDrawingVM : CRevLineDrawingVM
    {
        public CRevWireLineDrawingVM(Document document, List<Family> families) : base(document, families, "Wire Line Drawing")
        {
        }
    }
}
