using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Family documents open in Revit.
    /// </summary>
    public static class CRevFamilyDocument
    {
        /// <summary>
        /// The open family document of the family, found by the family's name, or null.
        /// </summary>
        public static Document findDocumentFromApp(UIApplication uiApp, Family family)
        {
            return uiApp.Application.Documents.Cast<Document>().FirstOrDefault(d => d.IsFamilyDocument && d.Title == family.Name);
        }
    }
}
