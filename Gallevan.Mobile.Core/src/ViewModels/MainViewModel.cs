/*
 * A sample view model whose button text starts from one localized AppResources string and switches
 * to another, with a second command that writes a trace log entry.
 */
using Gallevan.Mobile.Core.Resources;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Gallevan.Mobile.Core.ViewModels
{
    /// <summary>
    /// The detail screen of the master-detail layout that RootViewModel opens.
    /// </summary>
    public class MainViewModel : MvxNavigationViewModel
    {
        private string _buttonText = AppResources.MainPageButton;

        public MainViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService)
            : base(logProvider, navigationService)
        {
        }

        public string ButtonText
        {
            get => _buttonText;
            set
            {
                // This skips the change notification when the text is unchanged, so a second press
                // raises nothing.
                if (_buttonText == value) return;
                _buttonText = value;
                RaisePropertyChanged(() => ButtonText);
            }
        }

        /// <summary>
        /// Each read of the property builds a new command; the lambda has no await, so it runs
        /// synchronously through the setter above.
        /// </summary>
        public IMvxAsyncCommand PressMeCommand => new MvxAsyncCommand(async () => ButtonText = AppResources.MainPageButtonPressed);

        public IMvxAsyncCommand WriteLogCommand => new MvxAsyncCommand(async () => Log.Trace("Log entry written from the main page"));
    }
}
