// Stand-in for Microsoft.Expression.Interactions (the Blend SDK), which no registry serves:
// ActionCommand, the command that DorveTo's profile view builds from an action.
using System;
using System.Windows.Input;

namespace Microsoft.Expression.Interactivity.Core
{
    /// <summary>A command that runs the action it was given; it can always run.</summary>
    public sealed class ActionCommand : ICommand
    {
        private readonly Action<object> _action;

        public ActionCommand(Action action) => _action = _ => action();

        public ActionCommand(Action<object> action) => _action = action;

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _action(parameter);
    }
}
