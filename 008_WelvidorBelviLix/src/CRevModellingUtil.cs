using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.Features.Common;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Helpers that the modelling commands share.
    /// </summary>
    public static class CRevModellingUtil
    {
        /// <summary>
        /// The selected elements that pass the test; when none is selected, those the user picks.
        /// </summary>
        public static List<Autodesk.Revit.DB.Element> selectedOrPicked(UIDocument uiDocument, Func<Autodesk.Revit.DB.Element, bool> test, string prompt)
        {
            List<Autodesk.Revit.DB.Element> elements = uiDocument.Selection.GetElementIds().Select(uiDocument.Document.GetElement).Where(test).ToList();
            if (elements.Count == 0)
            {
                elements = uiDocument.Selection.PickObjects(ObjectType.Element, new ElementPredicateFilter(test), prompt).Select(uiDocument.Document.GetElement).ToList();
            }
            return elements;
        }

        /// <summary>
        /// Moves what is joined to the connector over to the other connector.
        /// </summary>
        public static void reconnect(Connector from, Connector to)
        {
            foreach (Connector other in from.AllRefs.Cast<Connector>().ToList())
            {
                from.DisconnectFrom(other);
                to.ConnectTo(other);
            }
        }

        /// <summary>
        /// Whether the element is a fitting of the given part type, an elbow or a tee.
        /// </summary>
        public static bool isFitting(Autodesk.Revit.DB.Element element, PartType partType)
        {
            return (element as FamilyInstance)?.MEPModel is MechanicalFitting fitting && fitting.PartType == partType;
        }

        /// <summary>
        /// The family of the name, loaded from Families/&lt;name&gt;.rfa beside the add-in when the
        /// project has none, in the transaction open on the document.
        /// </summary>
        public static Family family(Document document, string familyName)
        {
            Family family = ElementIter.Family(document, familyName);
            if (family == null)
            {
                document.LoadFamily(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(new Uri(typeof(CRevModellingUtil).Assembly.CodeBase).LocalPath), "Families", familyName + ".rfa"), out family);
            }
            return family;
        }
    }
}
