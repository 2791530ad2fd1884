using Autodesk.Revit.DB;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix.Common.Element
{
    /// <summary>
    /// An element with what BelviLix reads of it: its parameters and whether this user may edit it.
    /// </summary>
    public class CRevDetailedElement
    {
        public CRevDetailedElement(Autodesk.Revit.DB.Element element)
        {
            this.element = element;
            Parameters = new CElementParameters(element);
        }

        public Autodesk.Revit.DB.Element element { get; private set; }

        public CElementParameters Parameters { get; private set; }

        public bool PermissionToEdit
        {
            get { return ElementBase.PermissionToEditElement(element.Document, element.Id); }
        }
    }
}
