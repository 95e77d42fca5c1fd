/*
 * Settings screen commands: one opens the support page in the device browser, one clears stored
 * settings and then calls the base class expiry routine, and one does nothing.
 */
using System;
using Acr.UserDialogs;
using Gallevan.Mobile.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        private readonly IAuthenticationService _authenticationService;

        public SettingsViewModel(
            IMvxNavigationService navigation,
            IMvxLogProvider mvxLogProvider,
            IAppSettings settings,
            IUserDialogs userDialogs,
            IAuthenticationService authSvc) 
            : base(navigation, mvxLogProvider, settings, userDialogs)
        {
            _authenticationService = authSvc;
        }

        /// <summary>
        /// Each read of these expression-bodied properties builds a new command instance, so a
        /// binding gets a fresh object every time it queries one.
        /// </summary>
        public IMvxAsyncCommand ViewLogCommand => new MvxAsyncCommand(async () =>
        {
        });

        public IMvxAsyncCommand SupportCommand => new MvxAsyncCommand(async () =>
        {
            Device.OpenUri(new Uri("https://info.example/support-faqs/"));
        });

        public IMvxAsyncCommand LogoutCommand => new MvxAsyncCommand(async () =>
        {
            // Settings are reset before the expiry call, so they are already cleared by the time
            // the base class routine runs.
            Settings.ResetSettings();
            ExpireApplicationWithoutMessage();
        });
    }
}
