using System;
using System.Windows.Input;

namespace Welvidor.WPFAPI.ViewModels
{
    /// <summary>
    /// A command that runs the view model's action, when its predicate (if any) allows.
    /// </summary>
    public class RelayCommand : ICommand
    {
        public RelayCommand(Action<object> execute) : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            m_execute = execute ?? throw new ArgumentNullException("execute");
            m_canExecute = canExecute;
        }

        /// <summary>
        /// The view asks again whenever WPF suggests that command states may have changed.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return m_canExecute == null || m_canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            m_execute(parameter);
        }

        private readonly Action<object> m_execute;

        private readonly Predicate<object> m_canExecute;
    }
}
