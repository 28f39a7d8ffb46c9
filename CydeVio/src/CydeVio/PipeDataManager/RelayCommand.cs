/*
 * Adapts delegates to WPF's ICommand so controls can invoke view-model actions. Execute calls the
 * supplied action. CanExecute calls the optional predicate and allows execution when no predicate
 * was given. Re-querying is left to CommandManager.RequerySuggested, which WPF raises on input and
 * focus changes, so CanExecuteChanged is never raised by hand.
 */
using System;
using System.Windows.Input;

namespace CydeVio.PipeDataManager
{
    //ICommand interface allows us to use commands instead of CodeBehind in xaml
    public class RelayCommand : ICommand
    {
        readonly Action<object> _execute;
        readonly Predicate<object> _canExecute;

        //Constructor: the method that creates instances of the class
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return _canExecute == null ? true : _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }

}
