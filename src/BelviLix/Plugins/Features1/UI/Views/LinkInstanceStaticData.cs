using System.Windows;

namespace BelviLix.Plugins.Features1.UI.Views
{
    /// <summary>
    /// The open copy-from-link dialog, whose resources hold the grid's cell templates.
    /// </summary>
    public static class LinkInstanceStaticData
    {
        // Kept untyped, so that the class loads where WPF does not.
        private static object sm_mainWindow;

        public static Window MainWindow
        {
            get => (Window)sm_mainWindow;
            set => sm_mainWindow = value;
        }
    }
}
