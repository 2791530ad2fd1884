/*
 * Window for the find-and-replace feature; its code-behind only builds the XAML-defined content.
 */
using System.Windows;
using BelviLix.Plugins.Features1.UI;
using BelviLix.Plugins.Features1.UI.Models;

namespace NorroVan.Views.ViewManager
{
    /// <summary>
    /// Interaction logic for WinFindAndReplace.xaml
    /// </summary>
    public partial class WinFindAndReplace : Window
    {
        public WinFindAndReplace()
        {
            InitializeComponent();
        }
    }
}
