/*
 * Base view model that keeps shared user state in IAppSettings, runs an inactivity session
 * timeout, and loads balance and points. The balance, points, activation, loyalty and profile
 * properties read and write settings, so each view model sees the same values; their setters skip
 * unchanged values and raise change notifications. StartInactivityTimer registers a handler as an
 * IoC singleton that later view models pick up, and each ViewAppearing passes through
 * CheckExpiration, which either expires the session (logout, stop, alert, go to login) or records
 * activity. LoadBalancePoints fetches once per cleared IsBalanceLoaded flag, and
 * ReloadBalanceCommand clears that flag to force a refresh. Helpers also store a registered
 * username in a file and run DataAnnotations validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Gallevan.Mobile.Common;
using Gallevan.Mobile.Common.MobileApiModels;
using Gallevan.Mobile.Core.Helpers;
using Gallevan.Mobile.Core.Resources;
using Gallevan.Mobile.Core.Services;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class ViewModelBase : MvxNavigationViewModel
    {
        /// <summary>
        /// Relative name in the MvvmCross file store where the registered username is kept;
        /// CheckRegistrationFile reads it and WriteRegistrationFile replaces it.
        /// </summary>
        protected const string REGISTERED_PATH = "avantiregistered.txt";
        protected readonly IAppSettings Settings;
        protected readonly IUserDialogs UserDialogs;
        /// <summary>
        /// Re-resolved from the IoC container in several methods, so it follows whichever handler
        /// StartInactivityTimer last registered rather than the one found in the constructor.
        /// </summary>
        protected IInActivitySessionHandler _inactivityService;


        private bool _isRefreshing;
        private bool _isBusy;

        /// <summary>
        /// The CloseAllMessage parameter lets this serve as a messenger callback; the message
        /// content itself is ignored.
        /// </summary>
        public void Close(CloseAllMessage obj)
        {
            this.NavigationService.Close(this);
        }

        /// <summary>
        /// Fifteen minutes without activity before the handler calls ExpireApplication.
        /// </summary>
        private TimeSpan timeoutDuration = new TimeSpan(0, 15, 0);
        public ViewModelBase(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings, IUserDialogs userDialogs) : base(mvxLogProvider, navigation)
        {
            Settings = settings;
            UserDialogs = userDialogs;

            // Picks up a handler that an earlier view model started; stays null when none is
            // registered yet.
            if (Mvx.IoCProvider.CanResolve<IInActivitySessionHandler>())
            {
                _inactivityService = Mvx.IoCProvider.Resolve<IInActivitySessionHandler>();
            }
        }

        /// <summary>
        /// Each call replaces the registered singleton with a new handler, so CheckExpiration in
        /// every later view model works against this one.
        /// </summary>
        protected void StartInactivityTimer()
        {
            _inactivityService = new InActivitySessionHandler();
            Mvx.IoCProvider.RegisterSingleton<IInActivitySessionHandler>(_inactivityService);
            _inactivityService.Start(timeoutDuration, ExpireApplication);
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
        }

        /// <summary>
        /// The base appearing logic runs only when CheckExpiration returns true, so an expired or
        /// stopped session skips it.
        /// </summary>
        public override void ViewAppearing()
        {
            if (CheckExpiration())
                base.ViewAppearing();
        }

        /// <summary>
        /// Returns false when a registered handler is not running, or when it reports expiry at the
        /// current local time, in which case the session is expired here first. Otherwise it
        /// records activity via Notify and returns true. With no handler registered or held, the
        /// view simply appears.
        /// </summary>
        private bool CheckExpiration()
        {
            if (Mvx.IoCProvider.CanResolve<IInActivitySessionHandler>())
            {
                _inactivityService = Mvx.IoCProvider.Resolve<IInActivitySessionHandler>();


                // A stopped handler, such as one halted by ExpireApplication, blocks the view
                // instead of restarting the timer; only StartInactivityTimer starts a new one.
                if (!_inactivityService.IsRunning)
                {
                    return false;
                }
            }

            if (_inactivityService != null && _inactivityService.IsExpired(DateTime.Now) && _inactivityService.IsRunning)
            {
                ExpireApplication();
                return false;
            }


            if (_inactivityService != null && _inactivityService.IsRunning)
            {
                _inactivityService.Notify();
            }

            return true;
        }

        /// <summary>
        /// Order matters: logout, then stop the handler so CheckExpiration blocks later views, then
        /// alert and navigate to LoginViewModel. Services are resolved from the container instead
        /// of the injected fields.
        /// </summary>
        public void ExpireApplication()
        {
            Mvx.IoCProvider.Resolve<IAuthenticationService>().Logout();
            if (Mvx.IoCProvider.CanResolve<IInActivitySessionHandler>())
            {
                _inactivityService = Mvx.IoCProvider.Resolve<IInActivitySessionHandler>();
                _inactivityService.Stop();
            }

            Mvx.IoCProvider.Resolve<IUserDialogs>().Alert("Your session has expired due to inactivity.", "Session Timeout");
            Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<LoginViewModel>();
        }

        /// <summary>
        /// Same sequence as ExpireApplication, minus the alert.
        /// </summary>
        public void ExpireApplicationWithoutMessage()
        {
            Mvx.IoCProvider.Resolve<IAuthenticationService>().Logout();
            if (Mvx.IoCProvider.CanResolve<IInActivitySessionHandler>())
            {
                _inactivityService = Mvx.IoCProvider.Resolve<IInActivitySessionHandler>();
                _inactivityService.Stop();
            }

            Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<LoginViewModel>();
        }

        /// <summary>
        /// Writes the field directly, not through IsBusy, so the notification is raised even when
        /// the value is unchanged. Dialog calls are marshalled to the main thread because callers
        /// such as ReloadBalanceCommand run on a background task.
        /// </summary>
        public void SetBusy(bool isBusy, string title)
        {
            _isBusy = isBusy;
            if (isBusy)
            {
                Device.BeginInvokeOnMainThread(() => UserDialogs.ShowLoading(title));
            }
            else
            {
                Device.BeginInvokeOnMainThread(() => UserDialogs.HideLoading());
            }
            RaisePropertyChanged(() => IsBusy);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                {
                    return;
                }

                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// Stored in settings, so the flag survives across view models; an equal value skips the
        /// write and notification.
        /// </summary>
        public bool IsErroredBalanceResponse
        {
            get => Settings.IsLastBalanceResponseErrored;
            set
            {
                if (IsErroredBalanceResponse == value)
                {
                    return;
                }

                Settings.IsLastBalanceResponseErrored = value;
                RaisePropertyChanged("IsErroredBalanceResponse");
            }
        }

        public decimal UserBalance
        {
            get => Settings.UserBalance;
            set
            {
                if (decimal.Equals(UserBalance, value))
                {
                    return;
                }

                Settings.UserBalance = value;
                RaisePropertyChanged(() => UserBalance);
            }
        }

        public int UserPoints
        {
            get => Settings.UserPoints;
            set
            {
                if (UserPoints == value)
                {
                    return;
                }

                Settings.UserPoints = value;
                RaisePropertyChanged(() => UserPoints);
            }
        }

        public bool NeedsActivation
        {
            get => Settings.NeedsActivation;
            set
            {
                if (NeedsActivation == value)
                {
                    return;
                }

                Settings.NeedsActivation = value;
                RaisePropertyChanged(() => NeedsActivation);
                RaisePropertyChanged(() => NeedsActivation);
            }
        }

        public bool IsLoyaltyEnabled
        {
            get => Settings.IsLoyaltyEnabled;
            set
            {
                if (IsLoyaltyEnabled == value)
                {
                    return;
                }

                Settings.IsLoyaltyEnabled = value;
                RaisePropertyChanged(() => IsLoyaltyEnabled);
            }
        }

        /// <summary>
        /// Runs once until Settings.IsBalanceLoaded is cleared. The flag is set before the request,
        /// so a missing profile or a thrown exception still leaves it set and later calls return
        /// without fetching. Exceptions are logged and shown as a toast, not rethrown.
        /// </summary>
        public void LoadBalancePoints(IAccountService accountService)
        {
            try
            {
                if (!Settings.IsBalanceLoaded)
                {
                    Settings.IsBalanceLoaded = true;

                    if (UserProfile == null)
                    {
                        return;
                    }

                    // Blocking call; ReloadBalanceCommand reaches this through Task.Run.
                    GetBalancePointsResponse response = accountService.GetBalancePoints(UserProfile.MobileScancode);

                    SetBalanceError(response.IsErroredResponse);
                    UserBalance = response.userBalance;
                    UserPoints = response.userPoints;

                    IMvxMessenger messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
                    // Scancode and activation changes are announced on the messenger so other view
                    // models can react; unchanged values publish nothing.
                    if (UserProfile.MobileScancode != response.ScanCode)
                    {
                        UserProfile.MobileScancode = response.ScanCode;
                        messenger.Publish(new ScancodeChangeMessage(this));
                    }
                    if (NeedsActivation != response.needsActivation)
                    {
                        NeedsActivation = response.needsActivation;
                        messenger.Publish(new NeedsActivationChangeMessage(this));
                    }

                    Settings.NeedsActivation = response.needsActivation;

                    IsLoyaltyEnabled = response.isOperatorLoyaltyEnabled;
                    // The setters above may have run off the main thread, so notifications are
                    // raised again on it.
                    RaiseUIPropertyChanges();
                }
            }
            catch (Exception e)
            {
                Log.ErrorException("Error when retrieving balance", e);
                UserDialogs.Toast("Error when retrieving balance/points.");
            }
        }

        /// <summary>
        /// Raised by string name, so bindings to names this class does not declare, such as
        /// RewardStatus and LoyaltyRewards, refresh as well.
        /// </summary>
        public void RaiseUIPropertyChanges()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                RaisePropertyChanged("UserPoints");
                RaisePropertyChanged("UserBalance");
                RaisePropertyChanged("IsErroredBalanceResponse");
                RaisePropertyChanged("RewardStatus");
                RaisePropertyChanged("LoyaltyRewards");
                RaisePropertyChanged("Settings");
                RaisePropertyChanged("NeedsActivation");
            });
        }

        /// <summary>
        /// An error flag shows a toast at the bottom; the notification is raised again on the main
        /// thread in addition to the setter's own.
        /// </summary>
        public void SetBalanceError(bool isErrorResponse)
        {
            IsErroredBalanceResponse = isErrorResponse;

            if (IsErroredBalanceResponse)
            {
                ToastConfig toast = new ToastConfig("Error when retrieving balance/points.");
                toast.SetPosition(ToastPosition.Bottom);
                UserDialogs.Toast(toast);
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                RaisePropertyChanged("IsErroredBalanceResponse");
            });
        }
        /// <summary>
        /// A new ImageSource is built on each read from a resource embedded in this assembly.
        /// </summary>
        public ImageSource BackgroundImageSource
        {
            get => ImageSource.FromResource(GallevanEmbeddedImages.BACKGROUND_SOURCE, typeof(ViewModelBase).GetTypeInfo().Assembly);
        }
        public MobileUserProfile UserProfile
        {
            get => Settings.UserProfile;
            set
            {
                if (Equals(UserProfile, value))
                {
                    return;
                }

                Settings.UserProfile = value;
                RaisePropertyChanged(() => UserProfile);

            }
        }

        public ImageSource LogoImageSource
        {
            get => ImageSource.FromResource(GallevanEmbeddedImages.LOGO_SOURCE, typeof(ViewModelBase).GetTypeInfo().Assembly);
        }


        /// <summary>
        /// Returns the stored username, or an empty string when the file is absent or the read
        /// leaves the out value null.
        /// </summary>
        protected string CheckRegistrationFile()
        {
            string registered = string.Empty;
            var fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
            if (fileStore.Exists(REGISTERED_PATH))
            {
                fileStore.TryReadTextFile(REGISTERED_PATH, out registered);
            }
            return registered ?? string.Empty;
        }

        /// <summary>
        /// Any existing file is deleted first so its content becomes only the given username.
        /// </summary>
        protected void WriteRegistrationFile(string username)
        {
            var fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
            if (fileStore.Exists(REGISTERED_PATH))
            {
                fileStore.DeleteFile(REGISTERED_PATH);
            }
            fileStore.WriteFile(REGISTERED_PATH, username);
        }

        /// <summary>
        /// validateAllProperties is true, so every attribute is checked, not just Required; errors
        /// holds each failure message and is empty when valid.
        /// </summary>
        public bool Validate(object model, out List<string> errors)
        {
            var context = new ValidationContext(model, serviceProvider: null, items: null);
            var results = new List<ValidationResult>();
            var isValid = Validator.TryValidateObject(model, context, results, true);

            errors = new List<string>();

            if (!isValid)
            {
                foreach (var result in results)
                {
                    errors.Add(result.ErrorMessage);
                }
            }

            return isValid;

        }

        /// <summary>
        /// Zeroing the balance and clearing IsBalanceLoaded forces LoadBalancePoints to fetch
        /// again. Because that method catches its own errors, the busy overlay is hidden and the
        /// "Balances updated." toast shown even when loading failed.
        /// </summary>
        public IMvxAsyncCommand ReloadBalanceCommand => new MvxAsyncCommand(async () =>
        {
            await Task.Run(() =>
            {
                SetBusy(true, "Refreshing data");
                UserBalance = decimal.Zero;
                Settings.IsBalanceLoaded = false;

                LoadBalancePoints(Mvx.IoCProvider.Resolve<IAccountService>());
                SetBusy(false, "Refreshing data");

                UserDialogs.Toast("Balances updated.");
            });
        });

        public IMvxAsyncCommand GoBackCommand => new MvxAsyncCommand(async () =>
        {
            await NavigationService.Close(this);
        });
    }
}
