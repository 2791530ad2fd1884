/*
 * Window that shows the view picker; its code-behind only loads the XAML, and behavior comes from
 * the bound view model.
 */
using System.Windows;
using BelviLix.Plugins.Features1.UI.Models;
using BelviLix.Plugins.Features1.UI.ViewModels;

namespace NorroVan.Views
{
    /// <summary>
    /// Interaction logic for WinSelectedViews.xaml
    /// </summary>
    public partial class WinSelectedViews : Window
    {
       
        public WinSelectedViews()
        {
            InitializeComponent();
        }
    }
}
