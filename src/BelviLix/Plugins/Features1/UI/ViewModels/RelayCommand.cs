using System;

namespace BelviLix.Plugins.Features1.UI.ViewModels
{
    /// <summary>
    /// The plug-ins' command: WPFAPI's relay command under the name the plug-ins use.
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
