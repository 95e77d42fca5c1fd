// Stand-in for MvvmCross's view models and application: property change notification raised on the
// main thread, the view lifecycle calls, navigation view models, MvxNotifyTask, MvxInteraction and
// the application's type registration and app start.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModel
    {
        void Prepare();

        Task Initialize();

        void ViewAppearing();

        void ViewAppeared();

        void ViewDisappearing();

        void ViewDisappeared();
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised on the main thread; the task ends once the handlers have run.
        /// </summary>
        public Task RaisePropertyChanged(string propertyName)
        {
            return RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var member = (MemberExpression)property.Body;
            return RaisePropertyChanged(member.Member.Name);
        }

        public Task RaiseAllPropertiesChanged()
        {
            return RaisePropertyChanged(new PropertyChangedEventArgs(string.Empty));
        }

        private Task RaisePropertyChanged(PropertyChangedEventArgs args)
        {
            if (!Device.IsInvokeRequired)
            {
                PropertyChanged?.Invoke(this, args);
                return Task.CompletedTask;
            }
            return Device.InvokeOnMainThreadAsync(() => PropertyChanged?.Invoke(this, args));
        }
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void Prepare()
        {
        }

        public virtual Task Initialize() => Task.CompletedTask;

        public virtual void ViewAppearing()
        {
        }

        public virtual void ViewAppeared()
        {
        }

        public virtual void ViewDisappearing()
        {
        }

        public virtual void ViewDisappeared()
        {
        }
    }

    public abstract class MvxNavigationViewModel : MvxViewModel
    {
        protected MvxNavigationViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService)
        {
            Log = logProvider.GetLogFor(GetType());
            NavigationService = navigationService;
        }

        protected IMvxNavigationService NavigationService { get; }

        protected IMvxLog Log { get; }
    }

    public abstract class MvxNavigationViewModel<TParameter> : MvxNavigationViewModel, IMvxViewModel<TParameter>
    {
        protected MvxNavigationViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService)
            : base(logProvider, navigationService)
        {
        }

        public abstract void Prepare(TParameter parameter);
    }

    /// <summary>
    /// Runs a task and keeps its faults from going unobserved.
    /// </summary>
    public sealed class MvxNotifyTask
    {
        private MvxNotifyTask(Task task)
        {
            Task = task;
        }

        public Task Task { get; }

        /// <summary>
        /// Unlike MvvmCross's MvxNotifyTask, this one has no status properties such as IsCompleted
        /// or IsFaulted and raises no property changes; a fault is only written to debug output.
        /// </summary>
        public static MvxNotifyTask Create(Func<Task> asyncAction)
        {
            return new MvxNotifyTask(Watch(asyncAction));
        }

        private static async Task Watch(Func<Task> asyncAction)
        {
            try
            {
                await asyncAction();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }
        }
    }

    /// <summary>
    /// A request a view model raises for its view to carry out.
    /// </summary>
    public interface IMvxInteraction<T>
    {
    }

    /// <summary>
    /// Empty in this stub: MvvmCross's MvxInteraction has a Raise method and a Requested event that
    /// the view subscribes to, so a view model cannot raise a request through this one.
    /// </summary>
    public class MvxInteraction<T> : IMvxInteraction<T>
    {
    }

    public interface IMvxViewModelLocator
    {
        IMvxViewModel Load(Type viewModelType);
    }

    public class MvxDefaultViewModelLocator : IMvxViewModelLocator
    {
        public IMvxViewModel Load(Type viewModelType) => (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(viewModelType);
    }

    public interface IMvxAppStart
    {
        Task StartAsync();
    }

    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        public Task StartAsync() => Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<TViewModel>();
    }

    public abstract class MvxApplication
    {
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Set up by Setup: the locator that the navigation service builds view models with.
        /// </summary>
        public IMvxViewModelLocator ViewModelLocator => CreateDefaultViewModelLocator();

        protected virtual IMvxViewModelLocator CreateDefaultViewModelLocator() => new MvxDefaultViewModelLocator();

        protected IEnumerable<Type> CreatableTypes() => GetType().GetTypeInfo().Assembly.CreatableTypes();

        protected void RegisterAsLazySingleton(IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            pairs.RegisterAsLazySingleton();
        }

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
        }
    }
}

namespace MvvmCross.Navigation
{
    using MvvmCross.ViewModels;

    public interface IMvxNavigationService
    {
        Task Navigate<TViewModel>() where TViewModel : IMvxViewModel;

        Task Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;

        Task<bool> Close(IMvxViewModel viewModel);
    }
}
