/*
 * Specializes CRevLineDrawingVM for pipe lines, handing the document, the families and the fixed
 * text "Pipe Line Drawing" to its base.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// The pipe line types.
    /// </summary>
    public class CRevPipeLineDrawingVM : CRevLineDrawingVM
    {
        public CRevPipeLineDrawingVM(Document document, List<Family> families) : base(document, families, "Pipe Line Drawing")
        {
        }
    }
}
