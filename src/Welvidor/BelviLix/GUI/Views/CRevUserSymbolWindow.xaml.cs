using System.Windows;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The dataset's user symbols, with the file to add and the ticks of those to remove.
    /// </summary>
    public partial class CRevUserSymbolWindow : Window
    {
        public CRevUserSymbolWindow()
        {
            InitializeComponent();
        }
    }
}
