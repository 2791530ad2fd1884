using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// The window of Set IFC Type: a row for each product type of the project (its category, its
    /// family and type, the IFC type it is exported as) and the IFC types to choose from.
    /// </summary>
    public class CRevSetIfcTypeManageVM : WindowVM
    {
        public static CRevSetIfcTypeManageVM instance
        {
            get { return sm_instance; }
        }

        /// <summary>
        /// A row a product type: Text1 its category, Text2 "family: type", Text3 its IFC type, Id
        /// the type's id.
        /// </summary>
        public ObservableCollection<SimpleItemVM> Rows { get; } = new ObservableCollection<SimpleItemVM>();

        public List<String> IfcTypeNames { get; private set; } = new List<String>();

        /// <summary>
        /// Shows the types of the products, each with the IFC type it is exported as.
        /// </summary>
        public void init(IList<CRevProjectItem> products, List<CRevIfcType> ifcTypes)
        {
            Rows.Clear();
            IfcTypeNames = ifcTypes.Select(type => type.name).ToList();
            foreach (CRevProjectItem category in products)
            {
                foreach (CRevProjectProductItem product in descendants(category).OfType<CRevProjectProductItem>().Where(p => p.element is ElementType))
                {
                    String value = CRevIfcTypeValueProvider.instance.value(product.element.Id);
                    if (value != null)
                    {
                        String family = (product.element as FamilySymbol)?.FamilyName;
                        Rows.Add(new SimpleItemVM(category.name, family == null ? product.name : family + ": " + product.name) { Text3 = value, Id = product.element.Id.Value });
                    }
                }
            }
        }

        /// <summary>
        /// OK: gives each type whose IFC type the user changed the new one; tells how many.
        /// </summary>
        public int apply(Document document)
        {
            int changed = 0;
            foreach (SimpleItemVM row in Rows.Where(r => (r.Text3 ?? "") != CRevIfcTypeValueProvider.instance.value(new ElementId(r.Id))))
            {
                document.GetElement(new ElementId(row.Id)).get_Parameter(BuiltInParameter.IFC_EXPORT_ELEMENT_TYPE_AS).Set(row.Text3 ?? "");
                changed++;
            }
            return changed;
        }

        /// <summary>
        /// The command has ended: the rows of its document go.
        /// </summary>
        public void finish()
        {
            Rows.Clear();
        }

        private static IEnumerable<CRevProjectItem> descendants(CRevProjectItem item)
        {
            return item.children.SelectMany(child => new[] { child }.Concat(descendants(child)));
        }

        private static readonly CRevSetIfcTypeManageVM sm_instance = new CRevSetIfcTypeManageVM();
    }
}
