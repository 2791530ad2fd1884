using System.Windows;

namespace BelviLix.Plugins.Features1.UI.Views
{
    /// <summary>
    /// The generic AHU dialog.
    /// </summary>
    public partial class GenericAHUV : Window
    {
        public GenericAHUV()
        {
            InitializeComponent();
        }
    }
}
