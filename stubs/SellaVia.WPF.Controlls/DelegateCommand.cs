// Stand-in for the SellaVia.WPF.Controlls library of the host program, written from what
// SellaVia.Data.WPF calls: only those members, each doing its real work.
using System;
using System.Windows.Input;

namespace SellaVia.WPF.Controlls
{
    /// <summary>
    /// A command that calls the given delegates. Its state is asked again whenever WPF requeries
    /// its commands.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
