using System.Windows;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// Chooses the line type a line drawing command draws with, as its view model lists them.
    /// </summary>
    public partial class LineDrawingWindow : Window
    {
        public LineDrawingWindow()
        {
            InitializeComponent();
        }

        private void onOk(object sender, RoutedEventArgs args)
        {
            WindowManager.Close(this, true);
        }
    }
}
