/*
 * Adapts delegates to WPF's ICommand so view models can bind controls to methods. Each instance is
 * built with either an Action<object> or a parameterless Func<object>, plus a predicate. Execute
 * runs whichever delegate was supplied. CanExecute evaluates the predicate and raises
 * CanExecuteChanged itself when the answer changes.
 */
using System;
using System.Windows.Input;

namespace DALMEVIA.VALMENO.Common.Library {
    public class DelegateCommand :ICommand {
        private Func<object, bool> canExecute;

        private Func<object> ExecuteFunc;
        private Action<object> executeAction;
        /// <summary>
        /// Holds the last predicate result. It starts false, so the first true result raises
        /// CanExecuteChanged.
        /// </summary>
        private bool canExecuteCache;

        #region 构造函数

        public DelegateCommand(Action<object> executeAction, Func<object, bool> canExecute) {
            this.executeAction = executeAction;
            this.canExecute = canExecute;
        }

        public DelegateCommand(Func<object> executeAction, Func<object, bool> canExecute) {
            this.ExecuteFunc = executeAction;
            this.canExecute = canExecute;
        }

        #endregion
        #region ICommand
        public bool CanExecute(object parameter) {
            bool tempCanExecute = canExecute(parameter);

            // The event is raised only when the result differs from the cache, so repeated queries
            // with an unchanged answer stay silent.
            if (canExecuteCache != tempCanExecute) {
                canExecuteCache = tempCanExecute;
                if (CanExecuteChanged != null) {
                    CanExecuteChanged(this, new EventArgs());
                }
            }

            return canExecuteCache;
        }

        public event EventHandler CanExecuteChanged;


        public void Execute(object parameter) {
            // When the Func overload was used, its return value is discarded and the parameter is
            // ignored.
            if (this.ExecuteFunc == null)
                executeAction(parameter);
            else
                ExecuteFunc();
        }

        #endregion

    }
}
