using System.Windows;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The small modeless window of a tool's options that stays beside Revit while the tool runs.
    /// </summary>
    public class ToolWindow : Window
    {
    }
}
