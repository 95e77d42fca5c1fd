/*
 * Entry screen that turns on PIN use in the app settings when constructed and offers commands that
 * navigate to the login or registration screens.
 */
using Acr.UserDialogs;
using Gallevan.Mobile.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class StartViewModel : ViewModelBase
    {
        public StartViewModel(
            IMvxNavigationService navigation,
            IMvxLogProvider mvxLogProvider,
            IAppSettings settings,
            IUserDialogs userDialogs,
            IAuthenticationService authService)
            : base(navigation, mvxLogProvider, settings, userDialogs)
        {
            // This runs on every construction, so the PIN flag is true whenever this view model is
            // created, whatever its earlier value was.
            settings.UsePin = true;
        }

        /// <summary>
        /// Awaiting Navigate means the command's task completes only after navigation to the login
        /// screen has finished.
        /// </summary>
        public IMvxAsyncCommand LoginCommand => new MvxAsyncCommand(async () =>
        {
            await NavigationService.Navigate<LoginViewModel>();
        });

        public IMvxAsyncCommand RegisterCommand => new MvxAsyncCommand(async () =>
        {
            await NavigationService.Navigate<RegisterViewModel>();
	   });
    }
}
