/*
 * Drives the pay screen, which shows the user's mobile scancode as a barcode along with balance
 * and points, and lets the user link an existing card. Setup runs in two stages: the constructor
 * wires the messenger subscriptions, and Initialize loads balance and scancode on background
 * threads, then starts a refresh timer. Each time the view appears, screen brightness goes to full
 * after the old level is saved in settings, and disappearing restores it. Incoming scancode
 * messages either merge an existing account into this one or just refresh the displayed scancode
 * and the barcode visibility.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Gallevan.Mobile.Common;
using Gallevan.Mobile.Core.Helpers;
using Gallevan.Mobile.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using Xamarin.Forms;
using Gallevan.Mobile.Common.MobileApiModels;
using MvvmCross;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class PayViewModel : ViewModelBase
    {
        private IAccountService _accountService;
        /// <summary>
        /// Resolved from the IoC container in the constructor rather than injected, so it must be
        /// registered before this view model is built.
        /// </summary>
        private readonly IBrightnessService _brightnessService;
        
        //EventToken for subscribe/publish messengers
        private MvxSubscriptionToken _token;
        /// <summary>
        /// Tokens are held so their subscriptions live as long as this view model, since the
        /// messenger references subscribers weakly by default; a token stays null when its
        /// subscription was skipped.
        /// </summary>
        private MvxSubscriptionToken _scancodeToken;
        private MvxSubscriptionToken _closetoken;
        
        //Event Tags
        private string scancodeAddedTag = "PayViewModelScancodeAddedTag";
        private string CloseTag = "PayViewModelCloseTag";
        /// <summary>
        /// Starts true, so the barcode shows until SetScancodeView finds the error sentinel.
        /// </summary>
        private bool _showBarcode = true;
        
        public PayViewModel(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings,
            IUserDialogs userDialogs, IAccountService accountSvc, IMvxMessenger messenger) : base(navigation,
            mvxLogProvider, settings, userDialogs)
        {
            _accountService = accountSvc;
            _brightnessService = Mvx.IoCProvider.Resolve<IBrightnessService>();

            
            // Each subscription is made only when nothing is registered yet under that tag for
            // that message type, so a second PayViewModel created while an earlier one is still
            // subscribed receives no messages of that type.
            if (!messenger.HasSubscriptionsForTag<CloseAllMessage>(CloseTag))
            {
                _closetoken = messenger.SubscribeOnMainThread<CloseAllMessage>(Close, tag: CloseTag);
            }

            if (!messenger.HasSubscriptionsForTag<ScancodeAddedMessage>(scancodeAddedTag))
            {
                _scancodeToken = messenger.SubscribeOnMainThread<ScancodeAddedMessage>(ScancodeAdded, tag: scancodeAddedTag);
            }

            // The check is per message type, so reusing the scancode-added tag here does not clash
            // with the ScancodeAddedMessage subscription above.
            if (!messenger.HasSubscriptionsForTag<ScancodeChangeMessage>(scancodeAddedTag))
            {
                _token = messenger.SubscribeOnMainThread<ScancodeChangeMessage>(ScancodeChanged, tag: scancodeAddedTag);
            }
        }

        /// <summary>
        /// async void because it is a messenger callback that nothing awaits; for an existing user
        /// it merges the new scancode into the current one on a background thread, and in every
        /// case it then recomputes barcode visibility.
        /// </summary>
        private async void ScancodeAdded(ScancodeAddedMessage msg)
        {
           if (msg.IsExistingUser)
            {
                SetBusy(true, "Merging User");
                try
                {
                    // Exceptions thrown inside the task surface at this await and reach the catch
                    // blocks below, which clear the busy indicator that the success path clears
                    // inside the task.
                    await Task.Run(() =>
                    {
                        Log.Trace($"MERGE CALL  - MergeScancode service call at {DateTime.Now} ScancodeResp {JsonConvert.SerializeObject(msg.ScancodeResponse)} - scancode to - {msg.Scancode}  _ scancode to {Scancode} ");
                        // Passes the validation response, the scancode being added, and the
                        // current scancode taken from the profile.
                        var mergeresult = _accountService.MergeScancode(msg.ScancodeResponse, msg.Scancode,
                            Scancode);
                        if (mergeresult.IsSuccess)
                        {
                            // On success the profile takes the merged primary scancode, so
                            // Scancode and the barcode reflect it, and activation is no longer
                            // required.
                            UserProfile.MobileScancode = mergeresult.PrimaryScancode;
                            UserBalance = mergeresult.Balance;
                            NeedsActivation = false;
                            UserDialogs.Toast($"Card '{mergeresult.PrimaryScancode}' added.");
                            this.RaiseAllPropertiesChanged();
                        }
                        else
                        {
                            UserDialogs.Alert(mergeresult.ErrorMessage, "Merge Error", "OK");
                        }

                        this.RaiseAllPropertiesChanged();
                        SetBusy(false, "Merging User");
                    });
                }
                catch (ArgumentException ex)
                {
                    // ArgumentException gets a titled registration alert; any other exception
                    // falls to the untitled alert below.
                    SetBusy(false, "Merging User");
                    Log.ErrorException("Error when registering user", ex);
                    UserDialogs.Alert(ex.Message, "Registration Error", "OK");
                }
                catch (Exception ex)
                {
                    SetBusy(false, "Merging User");
                    Log.ErrorException("Error when registering user", ex);
                    UserDialogs.Alert(ex.Message);
                }
            }

            // Runs whether or not a merge happened, so a scancode-added message for a new user
            // still updates barcode visibility.
            await SetScancodeView();
            await this.RaiseAllPropertiesChanged();
        }

        private async void ScancodeChanged(ScancodeChangeMessage obj)
        {
            // A changed scancode needs only the displayed code and barcode visibility refreshed,
            // never a merge.
            await RaisePropertyChanged(nameof(Scancode));
            await SetScancodeView();
            
        }

        private async Task SetScancodeView ()
        {
            // The barcode is hidden only when the profile holds the SCANCODE_ERROR sentinel; any
            // other value shows it.
            if (UserProfile.MobileScancode == UserProfile.SCANCODE_ERROR)
            {
                ShowBarcode = false;
            }
            else
            {
                ShowBarcode = true;
            }

            // The setter already raises this on a real change; this extra raise also notifies when
            // the value did not change.
            await RaisePropertyChanged(nameof(ShowBarcode));
        }
        
        /// <summary>
        /// Yields a single space rather than null when no profile is loaded.
        /// </summary>
        public string Scancode => UserProfile == null ? " " : UserProfile.MobileScancode;

        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            // Must run before any restore, because it stores the level that ViewDisappearing and
            // ViewDisappeared go back to.
            SetBrightness(true);
           
            // LoadMobileScancode calls the service only while Settings.NeedsActivation is set;
            // otherwise the profile's scancode is used as is.
            await LoadMobileScancode();
            await SetScancodeView();
            await RaisePropertyChanged(nameof(Scancode));
            await RaisePropertyChanged(nameof(UserBalance));
            await RaisePropertyChanged(nameof(IsErroredBalanceResponse));
            await RaisePropertyChanged(nameof(UserPoints));
            await RaisePropertyChanged(nameof(ShowBarcode));
            await RaisePropertyChanged(nameof(NeedsActivation));
          
        }

        /// <summary>
        /// Appearing saves the current level in Settings.OldBrightness and forces full brightness
        /// (1.0); otherwise the saved level is reapplied, so restoring twice sets the same value
        /// both times.
        /// </summary>
        private void SetBrightness(bool appearing)
        {
            if (appearing)
            {
                Settings.OldBrightness = _brightnessService.GetCurrentBrightness();
                _brightnessService.SetBrightness(1.0f);
            }
            else
            {
                _brightnessService.SetBrightness(Settings.OldBrightness);
            }
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
            SetBrightness(false);
        }

        public override async Task Initialize()
        {
            // LoadBalancePoints is a blocking call, so it runs in Task.Run; the balance is raised
            // only after it finishes.
            await Task.Run(() => { LoadBalancePoints(_accountService); });
            
            await LoadMobileScancode();
            await RaisePropertyChanged(nameof(UserBalance));
           
            await base.Initialize();
            await this.RaiseAllPropertiesChanged();
            // The timer starts last, after every property has been raised once.
            StartDataRefreshTimer();
        }

        private void StartDataRefreshTimer()
        {
            // Returning true keeps the timer running and false stops it for good: with
            // RefreshSeconds 30 and NeedsDataRefresh cleared at 95 seconds, refreshes run at 30,
            // 60 and 90, and the tick at 120 stops the timer.
            Device.StartTimer(TimeSpan.FromSeconds(Settings.RefreshSeconds), () =>
            {
                if (Settings.NeedsDataRefresh)
                {
                    RaiseUIPropertyChanges();
                    return true;
                }

                return false;
            });
        }

        public bool ShowBarcode
        {
            get { return _showBarcode; }
            set
            {
                // Unchanged values return early, so no redundant notification is raised.
                if (_showBarcode == value)
                {
                    return;
                }

                _showBarcode = value;
                RaisePropertyChanged(nameof(ShowBarcode));
            }
        }

        
        private async Task LoadMobileScancode()
        {
            if (Settings.NeedsActivation)
            {
                //Get the mobile Scancode
                await Task.Run(() =>
                {
                    // The blocking service call runs on a background thread and writes the result
                    // straight into UserProfile.
                    var response = _accountService.GetMobileScancode();
                    UserProfile.MobileScancode = response.scanCode;
                });
            }
        }
        
        public IMvxAsyncCommand AddExistingScancodeCommand
        {
            get
            {
                // A new command is built on each read; it opens the add-existing-card screen with
                // the profile's first name, last name and email plus a true flag, and can always
                // execute.
                return new MvxAsyncCommand(async () =>
                {
                    await NavigationService.Navigate<AddExistingScancodeViewModel, AddCardModel>(
                        new AddCardModel(UserProfile.FirstName, UserProfile.LastName, UserProfile.Email, true));
                }, () => true);
            }
        }

        //================
        // Scan Code Section
        //===============
        private bool _showScancodeLabel;

        public bool ShowScancodeLabel
        {
            get { return _showScancodeLabel; }
            set
            {
                if (_showScancodeLabel == value)
                {
                    return;
                }

                _showScancodeLabel = value;
                RaisePropertyChanged(nameof(ShowScancodeLabel));
            }
        }

        private ValidateScancodeResponse _scancodeResponse;

        public ValidateScancodeResponse ScancodeResponse
        {
            get { return _scancodeResponse; }
            // Private setter, so only this class can replace the response; notification fires only
            // when Equals reports a difference.
            private set
            {
                if (Equals(_scancodeResponse, value))
                {
                    return;
                }

                _scancodeResponse = value;
                RaisePropertyChanged(nameof(ScancodeResponse));
            }
        }

        public override void ViewDisappeared()
        {
            // Restores brightness before the base handling runs.
            SetBrightness(false);
            base.ViewDisappeared();
        }
    }
}
