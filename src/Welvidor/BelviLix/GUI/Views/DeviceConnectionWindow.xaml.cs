namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The modeless duct connection window beside Revit while devices are connected.
    /// </summary>
    public partial class DeviceConnectionWindow : ToolWindow
    {
        public DeviceConnectionWindow()
        {
            InitializeComponent();
        }
    }
}
