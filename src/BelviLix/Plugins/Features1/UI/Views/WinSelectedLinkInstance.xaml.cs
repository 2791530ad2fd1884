using System.Windows;

namespace BelviLix.Plugins.Features1.UI.Views
{
    /// <summary>
    /// Copies rows from a linked model: the links and the chosen link's rows to tick.
    /// </summary>
    public partial class WinSelectedLinkInstance : Window
    {
        public WinSelectedLinkInstance()
        {
            InitializeComponent();
        }
    }
}
