namespace Welvidor.BelviLix
{
    /// <summary>
    /// Base of the commands that inject product data into the elements of their categories, in one
    /// transaction named by transactionText.
    /// </summary>
    public abstract class CExtDataInjection : CExtBaseCommand
    {
        private protected abstract string transactionText { get; }

        /// <summary>
        /// Injects the data into the element; false when the element needs none.
        /// </summary>
        private protected abstract bool inject(Autodesk.Revit.DB.Element element);

        /// <summary>
        /// Injects the data into each element of the categories the command's virtual database
        /// covers, and tells how many took it.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            ARevVirtualDbCategoriesAttribute categories = (ARevVirtualDbCategoriesAttribute)System.Attribute.GetCustomAttribute(GetType(), typeof(ARevVirtualDbCategoriesAttribute));
            int count = 0;
            using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(m_document, transactionText))
            {
                transaction.Start();
                foreach (Autodesk.Revit.DB.Element element in new Autodesk.Revit.DB.FilteredElementCollector(m_document).WhereElementIsNotElementType()
                    .WherePasses(new Autodesk.Revit.DB.ElementMulticategoryFilter(categories.categories)))
                {
                    count += inject(element) ? 1 : 0;
                }
                transaction.Commit();
            }
            Autodesk.Revit.UI.TaskDialog.Show("BelviLix", transactionText + ": " + count + " " + CRevString.localStr(74510, "elements updated."));
            return true;
        }
    }
}
