/*
 * Backs the loyalty points tab: members see their rewards list and a level badge picked from
 * reward status bands, and non-members see a join view gated on accepting terms. Initialize loads
 * rewards and reward status only for members, sets the paired ShowAdvantage and ShowJoinNow flags,
 * then starts a timer that keeps raising UI changes. RegisterCommand joins the program, marks the
 * profile as a member, reloads both lists and publishes ShowAdvantageChangeMessage. The tab closes
 * itself on CloseAllMessage or ClosePointMessage, each subscribed in the constructor only if its
 * tag is free. Blocking service calls run inside Task.Run, and their errors are logged rather than
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gallevan.Mobile.Core.Services;
using Acr.UserDialogs;
using Gallevan.Mobile.Common.MobileApiModels;
using Gallevan.Mobile.Core.Helpers;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using MvvmCross.Navigation;


namespace Gallevan.Mobile.Core.ViewModels
{
    public class PointsViewModel : ViewModelBase
    {
        private IAccountService _accountService;
        private IMvxMessenger _messenger;
        /// <summary>
        /// Settable with change notification; the constructor assigns it and RegisterCommand
        /// publishes through it.
        /// </summary>
        public IMvxMessenger Messenger
        {
            get { return _messenger; }
            set
            {
                if (Equals(_messenger, value))
                {
                    return;
                }

                _messenger = value;
                RaisePropertyChanged(nameof(Messenger));
            }
        }
        /// <summary>
        /// Assigned only in the constructor and left null when the tag already had a subscriber;
        /// holding them keeps the weakly referenced subscriptions alive.
        /// </summary>
        private readonly MvxSubscriptionToken _token;
        private readonly MvxSubscriptionToken _closePointToken;
        /// <summary>
        /// Backing fields for the paired flags below; both start false until the first assignment.
        /// </summary>
        private bool showAdvantage;
        private bool showJoinNow;

        public PointsViewModel(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings,
            IUserDialogs userDialogs, IAccountService accountSvc, IMvxMessenger messenger) : base(navigation,
            mvxLogProvider, settings, userDialogs)
        {
            _accountService = accountSvc;
            Messenger = messenger;
            string tag = "PointsViewModelCloseTag";

            // Subscribes only if no CloseAllMessage handler is registered under this tag, so a
            // later instance created while one is still subscribed never receives it.
            if (!messenger.HasSubscriptionsForTag<CloseAllMessage>(tag))
            {
                _token = messenger.SubscribeOnMainThread<CloseAllMessage>(Close, tag: tag);
            }

            // HomeViewModel publishes ClosePointMessage when loyalty goes off, and the tab closes.
            string closePointTag = "PointsViewModelClosePointTag";
            if (!messenger.HasSubscriptionsForTag<ClosePointMessage>(closePointTag))
            {
                _closePointToken = messenger.SubscribeOnMainThread<ClosePointMessage>(OnLoyaltyEnabledChange, tag: closePointTag);
            }
        }

       
        private void OnLoyaltyEnabledChange(ClosePointMessage obj)
        {
            // Closes this view model whatever the message carries.
            NavigationService.Close(this);
        }


        /// <summary>
        /// False when no profile is loaded.
        /// </summary>
        public bool IsAdvantage => UserProfile?.IsAdvantage ?? false;

        public bool ShowAdvantage
        {
            get { return showAdvantage; }
            set
            {
                if (showAdvantage == value)
                {
                    return;
                }

                showAdvantage = value;
                // Setting one flag assigns the inverse to the other, and the recursion stops at
                // the other setter's guard: from both false, setting ShowAdvantage to true stores
                // true, then ShowJoinNow = false matches the current value and returns.
                ShowJoinNow = !value;
                RaisePropertyChanged(nameof(ShowAdvantage));
            }
        }

        public bool ShowJoinNow
        {
            get { return showJoinNow; }
            set
            {
                if (showJoinNow == value)
                {
                    return;
                }

                showJoinNow = value;
                ShowAdvantage = !value;
                RaisePropertyChanged(nameof(ShowJoinNow));
            }
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Raised separately, before the bulk UI refresh, each time the tab appears.
            RaisePropertyChanged(nameof(IsErroredBalanceResponse));

            RaiseUIPropertyChanges();
        }

        public override async Task Initialize()
        {
            // Posted to the main thread instead of being set directly, so the binding update
            // happens there even when Initialize runs elsewhere.
            Device.BeginInvokeOnMainThread(() => { PageLoading = true; });

            await base.Initialize();
            // Requires UserProfile to be set once base.Initialize completes; rewards and status
            // are fetched only for members.
            if (UserProfile.IsAdvantage)
            {
                await LoadRewards();
                await LoadRewardStatus();
            }
            // Flags are set before the UI refresh so the bindings read their final values.
            SetUIBooleanFlags();
            RaiseUIPropertyChanges();

            // Also posted, so it queues behind the earlier true on the main thread.
            Device.BeginInvokeOnMainThread(() => PageLoading = false);

            RefreshUITimer();
        }
        
        private bool _pageLoading = false;
        public bool PageLoading
        {
            get
            {
                return _pageLoading;
            }
            set
            {
                if (_pageLoading == value)
                {
                    return;
                }

                _pageLoading = value;
                RaisePropertyChanged(nameof(PageLoading));
            }
        }
        private void SetUIBooleanFlags()
        {
            if (UserProfile != null)
            {
                // With no profile only ShowAdvantage is assigned false, which from the initial
                // state is a no-op, so both flags remain false.
                ShowAdvantage = UserProfile.IsAdvantage;
                ShowJoinNow = !UserProfile.IsAdvantage;
            }
            else
            {
                ShowAdvantage = false;
            }
        }
        private void RefreshUITimer()
        {
            // Every tick raises UI changes; the level is recomputed and the timer kept only while
            // Settings.NeedsDataRefresh is set, and the first tick that finds it cleared still
            // raises changes before stopping.
            Device.StartTimer(TimeSpan.FromSeconds(Settings.RefreshSeconds), () =>
            {
                RaiseUIPropertyChanges();

                if (Settings.NeedsDataRefresh)
                {
                    SetImageLevels();
                    return true;
                }

                return false;
            });
        }
        public IMvxAsyncCommand RefreshCommand
        {
            get
            {
                // Built anew on each read with no can-execute check; for non-members executing it
                // does nothing.
                return new MvxAsyncCommand(async () =>
                {
                    if (UserProfile.IsAdvantage)
                    {
                        await LoadRewards();
                        await LoadRewardStatus();
                    }
                });
            }
        }

        private List<RewardStatus> _rewardStatus;

        public List<RewardStatus> RewardStatus
        {
            get { return _rewardStatus; }
            set
            {
                if (Equals(_rewardStatus, value))
                {
                    return;
                }

                _rewardStatus = value;
                RaisePropertyChanged(nameof(RewardStatus));
            }
        }

        private async Task LoadRewardStatus()
        {
            // Non-members return at once, so no service call is made for them.
            if (!UserProfile.IsAdvantage)
            {
                return;
            }

            // Any exception is logged and swallowed, including the one Single throws in
            // SetImageLevels when no band or more than one band matches; RewardStatus may then
            // already hold the new list while the shown level stays as before.
            await Task.Run(() =>
            {
                try
                {
                    RewardStatus = _accountService.GetRewardStatus();
                    SetImageLevels();
                }
                catch (Exception ex)
                {
                    Log.ErrorException("Error when trying to retrieve reward status ", ex);
                }
            });
        }

        private string _levelImagePath;

        public string LevelImagePath
        {
            get { return _levelImagePath; }
            set
            {
                if (string.Equals(_levelImagePath, value, StringComparison.Ordinal))
                {
                    return;
                }

                _levelImagePath = value;
                RaisePropertyChanged(nameof(LevelImagePath));
            }
        }

        private string _levelName;

        public string LevelName
        {
            get { return _levelName; }
            set
            {
                if (string.Equals(_levelName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _levelName = value;
                RaisePropertyChanged(nameof(LevelName));
            }
        }

        private string _levelPoints;

        public string LevelPoints
        {
            get { return _levelPoints; }
            set
            {
                if (string.Equals(_levelPoints, value, StringComparison.Ordinal))
                {
                    return;
                }

                _levelPoints = value;
                RaisePropertyChanged(nameof(LevelPoints));
            }
        }

        private RewardStatus _currentLevel;

        public RewardStatus CurrentLevel
        {
            get { return _currentLevel; }
            set
            {
                if (Equals(_currentLevel, value))
                {
                    return;
                }

                _currentLevel = value;
                RaisePropertyChanged(nameof(CurrentLevel));
            }
        }


        private void SetImageLevels()
        {
            if (RewardStatus == null || RewardStatus.Count == 0)
            {
                return;
            }

            // The highest Points value marks the top band. At or above it, the last entry in the
            // list is used. Otherwise, exactly one band must satisfy StartPoints <= UserPoints <=
            // Points, or Single throws. For example, with bands 0–99 and 100–499, 150 points
            // selects the second band and 600 points selects the last entry. An empty list shows
            // no level.
            var maxPoint = RewardStatus.Max(x => x.Points);

            if (UserPoints >= maxPoint)
            {
                CurrentLevel = RewardStatus.Last();
            }
            else
            {
                CurrentLevel = RewardStatus.Single(x => ((UserPoints <= x.Points) && (UserPoints >= x.StartPoints)));
            }

            // The image name comes from the lower-cased rule identifier, so a RuleIdentifier of
            // GOLD gives ic_goldslice; LevelPoints is always the fixed word points.
            LevelImagePath = $"ic_{CurrentLevel.RuleIdentifier.ToLower()}slice";
            LevelName = $"{CurrentLevel.Name} Level";
            LevelPoints = "points";
        }

        //========================
        // Rewards Section
        //========================
        private List<AwardDetail> _loyaltyRewards;

        public List<AwardDetail> LoyaltyRewards
        {
            get { return _loyaltyRewards; }
            set
            {
                if (Equals(_loyaltyRewards, value))
                {
                    return;
                }

                _loyaltyRewards = value;
                RaisePropertyChanged(nameof(LoyaltyRewards));
            }
        }

        private AwardDetail _selectedReward;

        public AwardDetail SelectedReward
        {
            get { return _selectedReward; }
            set
            {
                if (Equals(_selectedReward, value))
                {
                    return;
                }

                _selectedReward = value;
                RaisePropertyChanged(nameof(SelectedReward));
            }
        }

        public void NavigateConfirm(AwardDetail reward)
        {
            // Shows a fixed alert pointing the user to redeem at the kiosk; no redemption or
            // navigation happens here.
            UserDialogs.Alert(
                "If you have enough points, please redeem them at the Kiosk when you make your next purchase.", null,
                null);
        }

        private async Task LoadRewards()
        {
            if (!UserProfile.IsAdvantage)
            {
                return;
            }

            await Task.Run(() =>
            {
                // IsRefreshing stays true for the whole fetch and is reset in finally, including
                // on the early return for a null response, which keeps the previous list.
                IsRefreshing = true;
                try
                {
                    var response = _accountService.GetLoyaltyRewards(UserProfile.MobileScancode);

                    if (response == null)
                        return;

                    // Assigning the new empty list raises the change once; AddRange afterwards
                    // fills that same instance without its own notification.
                    LoyaltyRewards = new List<AwardDetail>();

                    // Each merchant's awards are sorted ascending by pointsNeeded and appended in
                    // merchant order, so the list is not sorted overall: merchants with [50, 200]
                    // and [10] give 50, 200, 10.
                    foreach (var awardDetail in response.merchantAwards)
                    {
                        LoyaltyRewards.AddRange(awardDetail.awardDetails.OrderBy(x => x.pointsNeeded));
                    }

                    RaiseUIPropertyChanges();
                }
                catch (Exception ex)
                {
                    Log.ErrorException("Error when trying to retrieve rewards", ex);
                    // Failures show a toast as well as being logged, and the exception does not
                    // leave the task.
                    UserDialogs.Toast("Error while trying to retrieve rewards .");
                }
                finally
                {
                    IsRefreshing = false;
                }
            });
        }

        //===========================
        // Join Loyalty Section
        //===========================
        private bool _isTermsAccepted;

        public bool IsTermsAccepted
        {
            get { return _isTermsAccepted; }
            set
            {
                if (_isTermsAccepted == value)
                {
                    return;
                }

                _isTermsAccepted = value;
                // Raising RegisterCommand makes the view re-read the property, which builds a
                // fresh command whose can-execute reads the new IsTermsAccepted.
                RaisePropertyChanged(nameof(RegisterCommand));
                RaisePropertyChanged(nameof(IsTermsAccepted));
            }
        }

        private bool _isReceiveEmailMessages = true;

        public bool IsReceiveEmailMessages
        {
            get
            {
                return _isReceiveEmailMessages;
            }
            set
            {
                if (_isReceiveEmailMessages == value)
                {
                    return;
                }

                _isReceiveEmailMessages = value;
                RaisePropertyChanged(nameof(IsReceiveEmailMessages));
            }
        }

        private MvxInteraction<bool> _redrawPageInteraction = new MvxInteraction<bool>();

        /// <summary>
        /// The view binds to the read-only interface; requests go through the private instance.
        /// </summary>
        public IMvxInteraction<bool> RedrawPageViewInteraction => _redrawPageInteraction;

        public IMvxAsyncCommand RegisterCommand
        {
            get
            {
                // Executable only while IsTermsAccepted is true.
                return new MvxAsyncCommand(async () =>
                {
                    SetBusy(true, "Joining");
                    try
                    {
                        await Task.Run(() =>
                        {
                            // Profile and flags change only after JoinLoyaltyNow returns, so a
                            // throwing call leaves the user a non-member.
                            _accountService.JoinLoyaltyNow(UserProfile.MobileScancode);
                            UserProfile.IsAdvantage = true;
                            ShowAdvantage = UserProfile.IsAdvantage;
                            ShowJoinNow = !UserProfile.IsAdvantage;
                        });
                        // These loads must follow the IsAdvantage update, since both return
                        // immediately for non-members.
                        await LoadRewards();
                        await LoadRewardStatus();
                        await RaisePropertyChanged(nameof(ShowJoinNow));
                        await RaisePropertyChanged(nameof(ShowAdvantage));
                        await RaisePropertyChanged(nameof(IsAdvantage));
                        await this.RaiseAllPropertiesChanged();
                        // Published last, after member data has loaded and properties were raised.
                        Messenger.Publish(new ShowAdvantageChangeMessage(this));
                    }
                    catch (Exception ex)
                    {
                        // Busy is cleared here and again after the catch, because the line after
                        // the try runs on both paths.
                        SetBusy(false, "");
                        Log.ErrorException("Error when registering user", ex);
                        UserDialogs.Alert(
                            "Unable to join loyalty at this time. Please try again later.",
                            "Advantage Error", "OK");
                    }

                    SetBusy(false, "Joining");
                }, () => IsTermsAccepted);
            }
        }

        //===================
        // Loyalty Program Links
        //====================

        public IMvxAsyncCommand TermsCommand
        {
            get
            {
                // Opens the loyalty terms page through the device; the lambda is async only to fit
                // MvxAsyncCommand and awaits nothing.
                return new MvxAsyncCommand(async () =>
                {
                    Device.OpenUri(new Uri("https://info.vendor.example/loyalty/terms-and-conditions"));
                });
            }
        }

        public IMvxAsyncCommand ProgramDetailsCommand
        {
            get
            {
                // Same pattern for the loyalty program details page.
                return new MvxAsyncCommand(async () =>
                {
                    Device.OpenUri(new Uri("https://info.vendor.example/loyalty-program"));
                });
            }
        }
    }
}
