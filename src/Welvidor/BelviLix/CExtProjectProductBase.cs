using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A command on the project's products: its factory lists them by category, the user edits
    /// them, and what the user changed is applied in one transaction.
    /// </summary>
    public abstract class CExtProjectProductBase : CExtBaseCommand
    {
        private protected abstract CRevProjectProductItemFactory projectProductItemFactory { get; }

        private protected abstract string transactionName { get; }

        /// <summary>
        /// Lets the user edit the products; true to apply the changes.
        /// </summary>
        private protected abstract bool editProducts();

        private protected abstract void applyChanges();

        private protected override bool performCommandTasks()
        {
            m_products = projectProductItemFactory.createItems();
            if (!editProducts())
            {
                return false;
            }
            using (Transaction t = new Transaction(m_document, transactionName))
            {
                t.Start();
                applyChanges();
                t.Commit();
            }
            return true;
        }

        private protected IList<CRevProjectItem> m_products;
    }
}
