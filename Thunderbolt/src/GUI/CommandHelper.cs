/*
 * Adapts a pair of delegates to WPF's ICommand so that bindings can run a lambda: Execute forwards
 * to the action, and CanExecute forwards to the optional predicate.
 */
using System;
using System.Windows.Input;


namespace Thunderbolt.GUI {
    public class CommandHelper : ICommand {
        private readonly Action<object> _command;
        private readonly Predicate<object> _canExecuteCommand;

        public CommandHelper(Action<object> command, Predicate<object> canExecuteCommand = null) {
            if (null == command) {
                throw new ArgumentNullException("command");
            }
            _command = command;
            _canExecuteCommand = canExecuteCommand;
        }

        public bool CanExecute(object parameter) {
            // Without a predicate, the command is enabled for every parameter. Otherwise, the
            // predicate decides for each parameter.
            return null == _canExecuteCommand || _canExecuteCommand(parameter);
        }

        /// <summary>
        /// Handlers are attached to CommandManager.RequerySuggested, so WPF re-queries CanExecute
        /// on its own cues. Nothing in this class raises the event.
        /// </summary>
        public event EventHandler CanExecuteChanged {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter) {
            _command(parameter);
        }
    }
}
