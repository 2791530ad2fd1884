/*
 * Code-behind for the level creation window. It only loads the window's XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelviLix.Plugins.Features1.UI.Views
{
    /// <summary>
    /// ProjectWizardCreateLevels.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectWizardCreateLevels : Window
    {
        public ProjectWizardCreateLevels()
        {
            InitializeComponent();
        }
    }
}
