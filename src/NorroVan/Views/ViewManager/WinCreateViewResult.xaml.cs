/*
 * Shows a list of proposed view names in a window whose view model flags names already in use. The
 * two buttons set DialogResult to true or false, which closes a modally shown window and becomes
 * ShowDialog's return value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BelviLix.Plugins.Features1.UI;

namespace NorroVan.Views.ViewManager
{
    /// <summary>
    /// Interaction logic for WinCreateViewResult.xaml
    /// </summary>
    public partial class WinCreateViewResult : Window
    {
        public WinCreateViewResult(List<ResultInfo> datas)
        {
            InitializeComponent();

            // The given list is stored as is, so the caller's list is the one the window shows.
            CreateViewResultVm vm = new CreateViewResultVm()
            {
                Datas = datas
            };
            DataContext = vm;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

    }

    public class CreateViewResultVm
    {
        public List<ResultInfo> Datas { get; set; }

        /// <summary>
        /// Computed on each read with no change notification. It is true only when no entry has
        /// IsRepeat set, and an empty list also gives true. Datas must be set before this is read.
        /// </summary>
        public bool CreateButtonIsEnabled
        {
            get
            {
                return Datas.Where(t => t.IsRepeat).Count() == 0;
            }
        }

        public string NameInUse
        {
            get
            {
                // Label text comes from the NorroVanRes resources.
                return NorroVanRes.ViewManagerNameInUse;
            }
        }
    }

    public class ResultInfo
    {
        public string Name { get; set; }
        public bool IsRepeat { get; set; }
    }
}
