// Stand-in for MvvmCross's async commands: can-execute, and one run at a time unless concurrent
// executions are allowed. A parameter given as text (a Forms CommandParameter) is converted to T.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public interface IMvxAsyncCommand<T> : IMvxCommand
    {
        Task ExecuteAsync(T parameter);
    }

    /// <summary>
    /// Unlike MvvmCross's async command base, this stub has no cancellation or IsRunning, so a
    /// running execution can neither be cancelled nor queried.
    /// </summary>
    public abstract class MvxAsyncCommandBase : IMvxCommand
    {
        private readonly bool _allowConcurrentExecutions;
        private int _running;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions)
        {
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            if (!_allowConcurrentExecutions && _running > 0)
                return false;
            return CanExecuteImpl(parameter);
        }

        public async void Execute(object parameter)
        {
            await ExecuteAsyncImpl(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            // Raised directly on the calling thread, whereas MvvmCross's commands route
            // CanExecuteChanged through its main-thread dispatcher.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        protected async Task ExecuteAsyncImpl(object parameter)
        {
            if (!CanExecute(parameter))
                return;
            _running++;
            if (!_allowConcurrentExecutions)
                RaiseCanExecuteChanged();
            try
            {
                await ExecuteImpl(parameter);
            }
            finally
            {
                _running--;
                if (!_allowConcurrentExecutions)
                    RaiseCanExecuteChanged();
            }
        }

        protected abstract bool CanExecuteImpl(object parameter);

        protected abstract Task ExecuteImpl(object parameter);
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public Task ExecuteAsync(object parameter = null) => ExecuteAsyncImpl(parameter);

        protected override bool CanExecuteImpl(object parameter) => _canExecute == null || _canExecute();

        protected override Task ExecuteImpl(object parameter) => _execute();
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand<T>
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public Task ExecuteAsync(T parameter) => ExecuteAsyncImpl(parameter);

        protected override bool CanExecuteImpl(object parameter) => _canExecute == null || _canExecute(Convert(parameter));

        protected override Task ExecuteImpl(object parameter) => _execute(Convert(parameter));

        private static T Convert(object parameter)
        {
            if (parameter == null)
                return default(T);
            if (parameter is T typed)
                return typed;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)System.Convert.ChangeType(parameter, target, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
