using System;
using System.Windows;
using BelviLix.Plugins.SH.UI.ViewModels;

namespace BelviLix.Plugins.SH.UI.Views
{
    /// <summary>
    /// The stress calculation of a support: its members with their specifications and results,
    /// and the loads of what it carries.
    /// </summary>
    public partial class SHStressCalculate : Window
    {
        public SHStressCalculate()
        {
            InitializeComponent();
        }

        private void SpecificationComboBox_DropDownClosed(object sender, EventArgs e)
        {
            (DataContext as SHStressCalculateVM)?.SpecificationComboBox_DropDownClosed(sender, e);
        }
    }
}
