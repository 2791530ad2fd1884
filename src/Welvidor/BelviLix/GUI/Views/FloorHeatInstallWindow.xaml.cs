namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The floor heat install's tool window beside Revit while circuits are installed.
    /// </summary>
    public partial class FloorHeatInstallWindow : ToolWindow
    {
        public FloorHeatInstallWindow()
        {
            InitializeComponent();
        }
    }
}
