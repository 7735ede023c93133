using System;
using System.Windows.Input;

namespace Elmetor.Ops
{
    /// <summary>
    /// A command of a view model that runs an action, when its condition (if any) allows.
    /// RaiseCanExecuteChanged tells the bound controls to ask the condition again.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action mExecute;
        private readonly Func<bool> mCanExecute;

        public RelayCommand(Action execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            mExecute = execute;
            mCanExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return mCanExecute == null || mCanExecute();
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                mExecute();
            }
        }

        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// A command of a view model that runs an action on its parameter, when its condition (if
    /// any) allows for that parameter.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> mExecute;
        private readonly Predicate<T> mCanExecute;

        public RelayCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            mExecute = execute;
            mCanExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return mCanExecute == null || mCanExecute(Convert(parameter));
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                mExecute(Convert(parameter));
            }
        }

        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private static T Convert(object parameter)
        {
            return parameter is T ? (T)parameter : default(T);
        }
    }
}
