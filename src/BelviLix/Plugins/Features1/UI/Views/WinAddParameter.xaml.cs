using System.Windows;

namespace BelviLix.Plugins.Features1.UI.Views
{
    /// <summary>
    /// Chooses the parameters the copy dialog shows as columns.
    /// </summary>
    public partial class WinAddParameter : Window
    {
        public WinAddParameter()
        {
            InitializeComponent();
        }
    }
}
