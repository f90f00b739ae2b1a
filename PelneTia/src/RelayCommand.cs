using System;
using System.Windows.Input;

namespace PelneTia
{
    /// <summary>
    /// Command that runs the given action with the command parameter. It can always execute;
    /// CanExecuteChanged follows CommandManager.RequerySuggested as WPF commands do.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        public RelayCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
