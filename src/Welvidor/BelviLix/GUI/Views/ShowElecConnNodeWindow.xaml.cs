/*
 * Fills the preview from the view model's drawing image whenever a view model is set as the data
 * context; OK closes the dialog through the window manager, passing true.
 */
using System.Windows;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// Shows a linked connection node: its preview, names and parameters.
    /// </summary>
    public partial class ShowElecConnNodeWindow : Window
    {
        public ShowElecConnNodeWindow()
        {
            InitializeComponent();
            // Runs on each data context change, so the context must be a ShowElecConnNodeVM; a
            // null PreviewImage makes ImageSources.of return null, so the preview gets no source.
            DataContextChanged += (sender, args) => preview.Source = ImageSources.of(((ShowElecConnNodeVM)DataContext).PreviewImage);
        }

        private void onOk(object sender, RoutedEventArgs args)
        {
            WindowManager.Close(this, true);
        }
    }
}
