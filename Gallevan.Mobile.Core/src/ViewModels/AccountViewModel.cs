/*
 * Drives the account home screen. It loads balance and points, keeps them fresh on a timer, and
 * navigates to the account, history and settings pages. Initialize marks data as needing a
 * refresh, loads the balance on a worker thread, starts the timer and then runs base
 * initialization. The timer repeats every RefreshSeconds while Settings.NeedsDataRefresh stays
 * true, and stops for good once the flag is false. A messenger subscription closes this view model
 * when a CloseAllMessage arrives.
 */
using Gallevan.Mobile.Core.Helpers;
using Gallevan.Mobile.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;
using MvvmCross.Plugin.Messenger;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class AccountViewModel : ViewModelBase
    {
        private IAccountService _accountService;
        /// <summary>
        /// Holds the subscription token; it is left null when the tag already had a subscription.
        /// </summary>
        private readonly MvxSubscriptionToken _token;
        public AccountViewModel(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings, IUserDialogs userDialogs, IAccountService accountSvc, IMvxMessenger messenger) 
            : base(navigation, mvxLogProvider, settings, userDialogs)
        {
            _accountService = accountSvc;

            // register messenger to close on completion of scancode.  
            // Tag cannot be registered twice - so be sure to close this registration to avoid duplicate subscriptions.
            var tag = "AccountViewModelCloseTag";
            if (!messenger.HasSubscriptionsForTag<CloseAllMessage>(tag))
            {
                _token = messenger.SubscribeOnMainThread<CloseAllMessage>(Close, tag: tag);
            }

            
        }

        public string FirstName
        {
            get
            {
                // Returns an empty name while no profile is loaded.
                if (UserProfile == null)
                    return string.Empty;
                return UserProfile.FirstName;
            }
        }

        public override async Task Initialize()
        {
            // Set before the timer starts, because a tick that finds this flag false stops the
            // timer.
            Settings.NeedsDataRefresh = true;
            await Task.Run(() =>
            {
                
                LoadBalancePoints(_accountService);
                RaisePropertyChanged(() => UserBalance);


            });

            StartTimerToRefreshData();

            await base.Initialize();
        }


        public override void ViewAppearing()
        {
            base.ViewAppearing();
            RaisePropertyChanged(() => UserBalance);
            RaisePropertyChanged(() => UserPoints);

        }



        private void StartTimerToRefreshData()
        {
            // Returning true keeps the Xamarin.Forms timer repeating and returning false ends it;
            // nothing here restarts it.
            Device.StartTimer(TimeSpan.FromSeconds(Settings.RefreshSeconds), () =>
            {
                if (Settings.NeedsDataRefresh)
                {
                    // Cleared before each background reload of balance and points.
                    Settings.IsBalanceLoaded = false;
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        LoadBalancePoints(_accountService);

                        RaisePropertyChanged(() => UserBalance);
                        RaisePropertyChanged(() => UserPoints);
                    });
                    return true;
                }
                else
                {
                    return false;
                }
            });
        }

        public IMvxAsyncCommand MyAccountCommand => new MvxAsyncCommand(async () =>
        {
            await NavigationService.Navigate<MyAccountViewModel>();
        }, () => true);


        public IMvxAsyncCommand HistoryCommand => new MvxAsyncCommand(async () =>
        {
            await NavigationService.Navigate<AccountHistoryViewModel>();
        },() => true);


        public IMvxAsyncCommand SettingsCommand => new MvxAsyncCommand(async () =>
        {
            await NavigationService.Navigate<SettingsViewModel>();
        },() => true);

    }
}
