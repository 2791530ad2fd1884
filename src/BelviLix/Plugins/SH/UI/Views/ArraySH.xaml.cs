using System;
using System.Windows;
using BelviLix.Plugins.SH.UI.ViewModels;

namespace BelviLix.Plugins.SH.UI.Views
{
    /// <summary>
    /// The array supports panel beside Revit's window (its owner, which the panel's model sets on
    /// each show): the count, the offset and whether the row goes across fittings.
    /// </summary>
    public partial class ArraySH : Window
    {
        public ArraySH(IntPtr owner)
        {
            InitializeComponent();
            MouseLeave += (sender, e) => (DataContext as ArraySHVM)?.Window_MouseLeave(sender, e);
            MouseEnter += (sender, e) => (DataContext as ArraySHVM)?.Window_MouseEnter(sender, e);
            Closed += (sender, e) => (DataContext as ArraySHVM)?.Window_Closed(sender, e);
        }
    }
}
