using Autodesk.Revit.UI;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Set IFC Type shows each product type of the project with the IFC type it is exported as;
    /// OK gives the types the IFC types chosen.
    /// </summary>
    public partial class CExtSetIfcTypeTool
    {
        private protected override bool editProducts()
        {
            m_ifcTypes = CRevIfcTypeValueProvider.instance.ifcTypes();
            CRevSetIfcTypeManageVM.instance.init(products, ifcTypes);
            if (CRevSetIfcTypeManageVM.instance.Rows.Count == 0)
            {
                TaskDialog.Show("BelviLix", "The project has no product types whose IFC type can be set.");
                return false;
            }
            return showWindow();
        }

        private protected override void applyChanges()
        {
            int changed = CRevSetIfcTypeManageVM.instance.apply(m_document);
            TaskDialog.Show("BelviLix", changed + " types have a new IFC type.");
        }

        private static bool showWindow()
        {
            return WindowManager.Instance.ShowWindow(new CRevSetIfcTypeManageWindow(), CRevSetIfcTypeManageVM.instance, m_VmId, true);
        }
    }
}
