using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A branch of a duct or pipe network: the element the user picks near the branch's start and
    /// everything joined beyond it, away from the connector nearest the picked point.
    /// </summary>
    public class CRevBranch
    {
        public CRevBranch(Autodesk.Revit.DB.Element start, XYZ point)
        {
            root = CRevElement.connectors(start).OrderBy(c => c.Origin.DistanceTo(point)).FirstOrDefault();
            elements = network(start, root);
        }

        /// <summary>
        /// The branch of the duct or pipe network element the user picks near its start.
        /// </summary>
        public static CRevBranch pick(Autodesk.Revit.UI.UIDocument uiDocument, string prompt)
        {
            Reference reference = uiDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element,
                new Features.Common.ElementPredicateFilter(e => CRevElement.connectors(e).Any(c => c.Domain == Domain.DomainHvac || c.Domain == Domain.DomainPiping)), prompt);
            return new CRevBranch(uiDocument.Document.GetElement(reference), reference.GlobalPoint);
        }

        /// <summary>
        /// The connector the branch starts from, joined to the rest of the network.
        /// </summary>
        public Connector root { get; private set; }

        public List<Autodesk.Revit.DB.Element> elements { get; private set; }

        /// <summary>
        /// The element and all elements joined to it, not walking through the excluded connector.
        /// </summary>
        public static List<Autodesk.Revit.DB.Element> network(Autodesk.Revit.DB.Element start, Connector excluded)
        {
            List<Autodesk.Revit.DB.Element> found = new List<Autodesk.Revit.DB.Element> { start };
            for (int i = 0; i < found.Count; i++)
            {
                foreach (Connector connector in CRevElement.connectors(found[i]).Where(c => !(excluded != null && c.Owner.Id == excluded.Owner.Id && c.Id == excluded.Id)))
                {
                    foreach (Connector other in connector.AllRefs)
                    {
                        if (!found.Any(e => e.Id == other.Owner.Id))
                        {
                            found.Add(other.Owner);
                        }
                    }
                }
            }
            return found;
        }
    }
}
