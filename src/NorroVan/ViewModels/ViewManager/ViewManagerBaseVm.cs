using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using BelviLix.Plugins.Features1.UI.Models;
using BelviLix.Plugins.Features1.UI.ViewModels;
using NorroVan.Models.ViewManager;

namespace NorroVan.ViewModels.ViewManager
{
    /// <summary>
    /// A tab of the view manager: its grid of views, loaded from and saved to the document, and its
    /// tool buttons (the methods that carry ToolButtonAttrbute).
    /// </summary>
    public abstract class ViewManagerBaseVm : NotifyPropertyChanged
    {
        public Document Doc { get; set; }

        // Kept untyped: the grid's view model holds WPF columns, and the tab loads where WPF does not.
        private object m_dataGridBaseVm;

        public DataGridBaseVm DataGridBaseVm
        {
            get => (DataGridBaseVm)m_dataGridBaseVm;
            protected set => m_dataGridBaseVm = value;
        }

        /// <summary>
        /// Fills the grid from the document.
        /// </summary>
        public abstract void InitDatas(object param);

        /// <summary>
        /// Writes the grid's changes to the document, inside the caller's transaction.
        /// </summary>
        public abstract bool SaveDatas(object param);

        /// <summary>
        /// The tool bar: a button a tool method, in the attributes' order; the button hands the
        /// window to the method.
        /// </summary>
        public List<MenuInfo> ToolButtons
        {
            get
            {
                return GetType().GetMethods()
                    .Select(m => new { Method = m, Attribute = m.GetCustomAttribute<ToolButtonAttrbute>() })
                    .Where(t => t.Attribute != null)
                    .OrderBy(t => t.Attribute.Order)
                    .Select(t => new MenuInfo
                    {
                        Name = t.Attribute.Name,
                        IsEnabled = t.Attribute.IsEnabled,
                        MenuCommand = new RelayCommand(param => t.Method.Invoke(this, new[] { param }), param => t.Attribute.IsEnabled),
                    })
                    .ToList();
            }
        }
    }
}
