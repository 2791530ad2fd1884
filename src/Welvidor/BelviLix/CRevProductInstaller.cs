using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Installs a product where the user picks, on the active view's level.
    /// </summary>
    public class CRevProductInstaller
    {
        public CRevProductInstaller(UIDocument uiDocument, CRevProduct product)
        {
            m_uiDocument = uiDocument;
            m_product = product;
        }

        /// <summary>
        /// The id of the product instance placed at the point the user picks.
        /// </summary>
        public ElementId promptToInstall()
        {
            Document document = m_uiDocument.Document;
            XYZ point = m_uiDocument.Selection.PickPoint("Pick the installation point");
            using (Transaction transaction = new Transaction(document, "Add Product"))
            {
                transaction.Start();
                FamilyInstance instance = document.Create.NewFamilyInstance(point, m_product.familySymbol, document.ActiveView?.GenLevel, StructuralType.NonStructural);
                transaction.Commit();
                return instance.Id;
            }
        }

        /// <summary>
        /// The product instance placed at the open end of the duct or pipe the user picks near it, on
        /// its level, turned to face it and joined to it; the end's connector is given back.
        /// </summary>
        public FamilyInstance installAtOpenEnd(out Connector curveConnector)
        {
            Document document = m_uiDocument.Document;
            Reference reference = m_uiDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element,
                new Features.Common.ElementPredicateFilter(e => e is MEPCurve && CRevElement.connectors(e).Any(c => !c.IsConnected)),
                CRevString.localStr(74540, "Select a duct or pipe near its open end"));
            MEPCurve curve = (MEPCurve)document.GetElement(reference);
            curveConnector = CRevElement.connectors(curve).Where(c => !c.IsConnected).OrderBy(c => c.Origin.DistanceTo(reference.GlobalPoint)).First();
            using (Transaction transaction = new Transaction(document, CRevString.localStr(74541, "Add Product")))
            {
                transaction.Start();
                m_product.familySymbol.Activate();
                FamilyInstance instance = document.Create.NewFamilyInstance(curveConnector.Origin, m_product.familySymbol, curve.ReferenceLevel, StructuralType.NonStructural);
                Domain domain = curveConnector.Domain;
                Connector connector = CRevElement.connectors(instance).FirstOrDefault(c => c.Domain == domain);
                if (connector != null)
                {
                    // Turned about Z through the end, the instance's connector faces against the end's.
                    instance.Location.Rotate(Line.CreateUnbound(curveConnector.Origin, XYZ.BasisZ), connector.CoordinateSystem.BasisZ.AngleOnPlaneTo(curveConnector.CoordinateSystem.BasisZ.Negate(), XYZ.BasisZ));
                    connector.ConnectTo(curveConnector);
                }
                transaction.Commit();
                return instance;
            }
        }

        private readonly UIDocument m_uiDocument;
        private readonly CRevProduct m_product;
    }
}
