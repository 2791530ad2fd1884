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

        private readonly UIDocument m_uiDocument;
        private readonly CRevProduct m_product;
    }
}
