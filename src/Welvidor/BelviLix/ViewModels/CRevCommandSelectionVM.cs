using System.Collections.Generic;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// The selection of the contextual tab's enabled commands. Setting IsOpen asks the view to show
    /// the selection; the view leaves its answer in DialogResult.
    /// </summary>
    internal class CRevCommandSelectionVM : VMBase
    {
        public CRevCommandSelectionVM(List<CommandItemVM> commands)
        {
            Commands = commands;
        }

        public List<CommandItemVM> Commands { get; private set; }

        public bool IsOpen { get => PropertyValue(() => IsOpen); set => SetPropertyValue(() => IsOpen, value); }

        /// <summary>
        /// A CRevDialogModelResult value.
        /// </summary>
        public int DialogResult { get => PropertyValue(() => DialogResult); set => SetPropertyValue(() => DialogResult, value); }

        /// <summary>
        /// Ticks the enabled commands.
        /// </summary>
        public void SelectActiveItems()
        {
            DialogResult = (int)CRevDialogModelResult.DMR_NONE;
            Commands.ForEach(c => c.IsSelected = c.IsActive);
        }

        /// <summary>
        /// Enables the ticked commands and disables the others.
        /// </summary>
        public void ActivateSelectedItems()
        {
            Commands.ForEach(c => c.IsActive = c.IsSelected);
        }
    }
}
