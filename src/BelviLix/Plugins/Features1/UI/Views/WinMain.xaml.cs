/*
 * Main window code-behind. It asks for confirmation before closing when any page of the wizard's
 * view model has unapplied edits, and opens a help address in the default browser from a
 * hyperlink.
 */
using BelviLix.Plugins.Features1.UI.ViewModels;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BelviLix.Plugins.Features1.UI.Views
{
    /// <summary>
    /// WinMain.xaml 的交互逻辑
    /// </summary>
    public partial class WinMain : Window
    {
        public WinMain()
        {
            InitializeComponent();
            // Hooked in the constructor, so the check covers every way the window can be closed.
            this.Closing += Window_Closing;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool isClosing = true;
            if (this.DataContext != null)
            {
                if (this.DataContext is ProjectWizardVm projectWizardVm)
                {
                    // The prompt appears only when at least one page's BaseVm reports edits. With
                    // any other DataContext, the window closes without asking.
                    if (projectWizardVm.Datas.Any(t => t.BaseVm.IsEdited))
                    {
                        string message = NorroVan.NorroVanRes.UI_Unapply_Close + " " + NorroVan.NorroVanRes.UI_Unapply_Warning;
                        isClosing = MessageBox.Show(message, NorroVan.NorroVanRes.UI_Warning_Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
                    }
                }
            }
            // Answering No cancels the close and keeps the window and its edits open.
            e.Cancel = !isClosing;
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            string webAddress = "https://help.example/";
            // Shell execution opens the address in the default browser. The returned Process is
            // disposed at once, when one is returned, because it is not needed.
            System.Diagnostics.Process.Start(new ProcessStartInfo { FileName = webAddress, UseShellExecute = true })?.Dispose();
        }
    }
}
