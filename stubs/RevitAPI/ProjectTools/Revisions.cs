// Revit's stand-in: a project's revisions (Autodesk.Revit.DB.Revision), elements in the order made.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Revision : Element
    {
        public static Revision Create(Document document)
        {
            document.checkModifiable();
            Revision revision = new Revision();
            document.addElement(revision, "Revision " + (GetAllRevisionIds(document).Count + 1));
            return revision;
        }

        public static IList<ElementId> GetAllRevisionIds(Document document)
            => document.m_elements.Values.OfType<Revision>().Select(r => r.Id).ToList();
    }
}
