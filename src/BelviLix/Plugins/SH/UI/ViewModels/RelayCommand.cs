using System;

namespace BelviLix.Plugins.SH.UI.ViewModels
{
    /// <summary>
    /// The support and hanger tools' command: WPFAPI's relay command under the name they use.
    /// </summary>
    public class RelayCommand : Welvidor.WPFAPI.ViewModels.RelayCommand
    {
        public RelayCommand(Action<object> execute) : base(execute)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute) : base(execute, canExecute)
        {
        }
    }
}
