using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix.Features.Common
{
    /// <summary>
    /// Links connection nodes in pairs, so that a network that ends at one node goes on at the
    /// other. A node is a family instance with connectors of the link's domain and the connection
    /// node link parameter, which holds the unique id of its linked node, or nothing.
    /// </summary>
    public class ConnectionNodeLink
    {
        public ConnectionNodeLink(Domain domain)
        {
            m_domain = domain;
        }

        /// <summary>
        /// Whether the element is a connection node of the link's domain.
        /// </summary>
        public bool isNode(Autodesk.Revit.DB.Element element)
        {
            FamilyInstance instance = element as FamilyInstance;
            return instance != null && instance.LookupParameter(CParamDefs.name(CSharedParamId.ConnectionNodeLinkParamId)) != null
                && instance.MEPModel != null && instance.MEPModel.ConnectorManager.Connectors.Cast<Connector>().Any(c => c.Domain == m_domain);
        }

        /// <summary>
        /// Lets the user pick a connection node of the link's domain.
        /// </summary>
        public FamilyInstance pickNode(UIDocument uiDocument, string prompt)
        {
            Reference picked = uiDocument.Selection.PickObject(ObjectType.Element, new ElementPredicateFilter(isNode), prompt);
            return (FamilyInstance)uiDocument.Document.GetElement(picked);
        }

        /// <summary>
        /// Lets the user pick two connection nodes and links them; a node picked twice links
        /// nothing.
        /// </summary>
        public bool linkPicked(UIDocument uiDocument)
        {
            FamilyInstance first = pickNode(uiDocument, CRevString.localStr(62002, "Connection node") + ": 1/2");
            FamilyInstance second = pickNode(uiDocument, CRevString.localStr(62002, "Connection node") + ": 2/2");
            if (first.Id == second.Id)
            {
                TaskDialog.Show("BelviLix", "A connection node can't be linked to itself.");
                return false;
            }
            using (Transaction t = new Transaction(uiDocument.Document, "Connection Node Link"))
            {
                t.Start();
                link(first, second);
                t.Commit();
            }
            return true;
        }

        /// <summary>
        /// The node linked to this one, or null.
        /// </summary>
        public static FamilyInstance linkedNode(FamilyInstance node)
        {
            String uniqueId = "";
            CElementParameters.tryGetValue<String>(node, CSharedParamId.ConnectionNodeLinkParamId, ref uniqueId);
            return String.IsNullOrEmpty(uniqueId) ? null : node.Document.GetElement(uniqueId) as FamilyInstance;
        }

        /// <summary>
        /// Links the two nodes to each other, after ending the links either had.
        /// </summary>
        public static void link(FamilyInstance first, FamilyInstance second)
        {
            unlink(first);
            unlink(second);
            setLink(first, second.UniqueId);
            setLink(second, first.UniqueId);
        }

        /// <summary>
        /// Ends the node's link at both its ends.
        /// </summary>
        public static void unlink(FamilyInstance node)
        {
            FamilyInstance other = linkedNode(node);
            if (other != null && linkedNode(other)?.Id == node.Id)
            {
                setLink(other, "");
            }
            setLink(node, "");
        }

        private static void setLink(FamilyInstance node, String uniqueId)
        {
            using (CElementParameters parameters = new CElementParameters(node))
            {
                parameters.setValue<String>(CSharedParamId.ConnectionNodeLinkParamId, uniqueId);
            }
        }

        private readonly Domain m_domain;
    }
}
