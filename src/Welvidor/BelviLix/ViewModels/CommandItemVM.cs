using System;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// A command of the contextual tab, by its command id: whether it is enabled (IsActive), and
    /// whether the user ticks it in the command selection (IsSelected).
    /// </summary>
    internal class CommandItemVM : SimpleItemVM
    {
        public CommandItemVM(String text, long commandId) : base(text, commandId)
        {
            IsActive = true;
        }
    }
}
