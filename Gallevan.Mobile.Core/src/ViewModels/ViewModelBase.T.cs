/*
 * Generic navigation view model base that keeps the user's balance, points, activation and loyalty
 * flags and profile in the shared IAppSettings, so any view model using the same Settings sees the
 * same values. Each getter reads straight from Settings, and each setter writes back and raises a
 * change only when the value differs. LoadBalancePoints fills these properties from the account
 * service once per IsBalanceLoaded cycle, then refreshes all bindings. SetBusy pairs the IsBusy
 * flag with the loading dialog, and GoBackCommand closes this view model through the navigation
 * service.
 */
using System;
using Acr.UserDialogs;
using Gallevan.Mobile.Common;
using Gallevan.Mobile.Common.MobileApiModels;
using Gallevan.Mobile.Core.Services;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace Gallevan.Mobile.Core.ViewModels
{
    /// <summary>
    /// Generic counterpart of ViewModelBase for screens that take a navigation parameter. It shares
    /// the same Settings-backed balance and profile, but has no inactivity check.
    /// </summary>
    public class ViewModelBase<T> : MvxNavigationViewModel<T>
    {
        /// <summary>
        /// Settings is the only store behind the balance, points, flags and profile properties;
        /// this object keeps no copy of them.
        /// </summary>
        protected readonly IAppSettings Settings;
        protected readonly IUserDialogs UserDialogs;

        /// <summary>
        /// These back the only two properties not kept in Settings, so they start as false for each
        /// new instance.
        /// </summary>
        private bool _isRefreshing;
        private bool _isBusy;
        public ViewModelBase(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings, IUserDialogs userDialogs) : base(mvxLogProvider, navigation)
        {
            Settings = settings;
            UserDialogs = userDialogs;

        }

        /// <summary>
        /// Same load-once rule as ViewModelBase: the flag is set before the fetch. Unlike that
        /// version, it sends no messages, sets no error flag, shows no toast on failure, and always
        /// overwrites the scancode.
        /// </summary>
        public void LoadBalancePoints(IAccountService accountService)
        {
            try
            {
                if (!Settings.IsBalanceLoaded)
                {
                    Settings.IsBalanceLoaded = true;

                    // With no profile the method returns with the flag already true, so later
                    // calls skip the fetch until IsBalanceLoaded is cleared.
                    if (UserProfile == null)
                    {
                        return;
                    }

                    GetBalancePointsResponse response = accountService.GetBalancePoints(UserProfile.MobileScancode);

                    UserBalance = response.userBalance;
                    UserPoints = response.userPoints;
                    UserProfile.MobileScancode = response.ScanCode;
                    NeedsActivation = response.needsActivation;

                    IsLoyaltyEnabled = response.isOperatorLoyaltyEnabled;
                    // Refreshes every binding at once, because the setters above skip
                    // notifications for unchanged values.
                    this.RaiseAllPropertiesChanged();
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, and IsBalanceLoaded stays true, so no retry happens
                // until the flag is reset.
                Log.ErrorException("Error when retrieving balance", e);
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
        /// The field is written directly, not through IsBusy, so IsBusy is raised even when
        /// unchanged. For example, calling SetBusy(true, "x") twice raises it twice and queues two
        /// ShowLoading calls. Dialog calls are posted to the main thread, so this can be called
        /// from a worker thread.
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

        /// <summary>
        /// The setter only flips the flag and raises the change; it never shows or hides the
        /// loading dialog, which only SetBusy does.
        /// </summary>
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
        /// decimal.Equals compares by value and ignores scale, so changing 1.0m to 1.00m counts as
        /// no change and nothing is raised.
        /// </summary>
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

        /// <summary>
        /// Equals(object, object) is true for two nulls; otherwise it uses the profile type's
        /// Equals, which is reference equality unless MobileUserProfile overrides it.
        /// </summary>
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

        /// <summary>
        /// The parameter is ignored; only the parameterless Prepare of the base class runs.
        /// </summary>
        public override void Prepare(T parameter)
        {
            base.Prepare();
        }


        /// <summary>
        /// A new command is built on every read of the property, so two reads return different
        /// instances.
        /// </summary>
        public IMvxAsyncCommand GoBackCommand => new MvxAsyncCommand(async () =>
        {
            await this.NavigationService.Close(this);
        });
    }
}
