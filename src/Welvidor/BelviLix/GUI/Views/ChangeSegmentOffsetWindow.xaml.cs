namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The modeless segment offset window: OK and Cancel, or closing it, are handed to the tool's
    /// actions, which end the tool's wait in Revit.
    /// </summary>
    public partial class ChangeSegmentOffsetWindow : ToolWindow
    {
        public ChangeSegmentOffsetWindow()
        {
            InitializeComponent();
        }
    }
}
