using System;
using System.Windows;
using BelviLix.Modify.UI.ViewModels;

namespace BelviLix.Modify.UI.Views
{
    /// <summary>
    /// The segment adjustment's settings, open beside Revit while the user picks; closing it ends
    /// the picks.
    /// </summary>
    public partial class SegmentAdjustmentView : Window
    {
        public SegmentAdjustmentView()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            (DataContext as SegmentAdjustmentVM)?.QuitView();
        }
    }
}
