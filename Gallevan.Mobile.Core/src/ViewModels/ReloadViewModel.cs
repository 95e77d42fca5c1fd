/*
 * Runs the reload screen. The user picks a reload amount from three tiles, then a stored card or a
 * Visa Checkout authorization, and the screen either charges once or saves auto-reload settings
 * through IAccountService. The constructor subscribes to messenger messages for loyalty,
 * activation, card deletion, transaction results and Visa Checkout results, plus a MessagingCenter
 * toggle from ReloadPage; the handlers reload denominations, cards, balance or auto-reload state.
 * Initialize must load cards first, since the auto-reload status code reads both card lists.
 * Shared state decides which charge path ReloadCommand and the auto-reload flow take:
 * SelectedValue, the Selected flags on StoredCards, SelectedThreshold and the last Visa Checkout
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Gallevan.Mobile.Common.MobileApiModels;
using Gallevan.Mobile.Core.Converters;
using Gallevan.Mobile.Core.Helpers;
using Gallevan.Mobile.Core.Pages;
using Gallevan.Mobile.Core.Services;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Xamarin.Forms;
using static Gallevan.Mobile.Core.Helpers.TransactionResultMessage;

namespace Gallevan.Mobile.Core.ViewModels
{
    /// <summary>
    /// Holds the reload page state and commands. The subscription tokens below are kept in fields
    /// because an MvvmCross messenger subscription lasts only while its token is referenced.
    /// </summary>
    public class ReloadViewModel : ViewModelBase
    {
        /// <summary>
        /// These three values are the reload amounts that match the tiles. SetReloadDenominations
        /// checks the denominations against them.
        /// </summary>
        private int FIRST_TILE_VALUE = 10;
        private int SECOND_TILE_VALUE = 20;
        private int THIRD_TILE_VALUE = 50;
        /// <summary>
        /// Token for the TransactionResultMessage subscription. Like the other tokens, it stays
        /// null when some subscriber already held the tag at construction time, and then this
        /// instance receives no such messages.
        /// </summary>
        private readonly MvxSubscriptionToken _token;
        private readonly MvxSubscriptionToken _activationChangeToken;
        private readonly MvxSubscriptionToken _Deletetoken;
        private readonly MvxSubscriptionToken _loyaltytoken;
        private readonly MvxSubscriptionToken _visaCheckoutToken;
        private readonly IMvxMessenger _messenger;

        /// <summary>
        /// Sentinel lastFour value for the trailing add-card tile. StoredCardViewModel.LastFour
        /// returns this sentinel unprefixed while real cards get a leading '-', so every comparison
        /// against it here still matches only that tile.
        /// </summary>
        private const string ADD_NEW_CARD = "ADD CARD";
        private IAccountService _accountService;

        /// <summary>
        /// Last Visa Checkout result. While it holds a success, ReloadCommand charges through Visa
        /// Checkout rather than a stored card, and the Visa Checkout option is highlighted. It is
        /// cleared by a successful charge and by any change to SelectedCard.
        /// </summary>
        private VisaCheckoutResultMessage _visaCheckoutResultMessage;

        /// <summary>
        /// Each messenger subscription is made only when no subscriber already holds its tag. A
        /// later instance of this view model therefore adds no duplicate handler for that tag, and
        /// the matching token field stays null.
        /// </summary>
        public ReloadViewModel(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings, IUserDialogs userDialogs, IAccountService accountSvc, IMvxMessenger messenger)
            : base(navigation, mvxLogProvider, settings, userDialogs)
        {
            _accountService = accountSvc;
            _messenger = messenger;

            const string loyaltyTag = "HomeViewModelLoyaltyChangeTag";
            if (!messenger.HasSubscriptionsForTag<LoyaltyChangeMessage>(loyaltyTag))
            {
                // SubscribeOnMainThread delivers messages on the UI thread, so each handler starts
                // on the thread that owns the bound properties.
                _loyaltytoken = _messenger.SubscribeOnMainThread<LoyaltyChangeMessage>(OnLoyaltyEnabledChange, default(MvxReference), loyaltyTag);
            }
            const string tag = "HomeViewModelActivationChangeTag";
            if (!messenger.HasSubscriptionsForTag<NeedsActivationChangeMessage>(tag))
            {
                _activationChangeToken = _messenger.SubscribeOnMainThread<NeedsActivationChangeMessage>(OnActivationChange, default(MvxReference), tag);
            }
            const string Deletetag = "ReloadViewModelDeleteTag";
            if (!_messenger.HasSubscriptionsForTag<DeleteCardMessage>(Deletetag))
            {
                _Deletetoken = _messenger.SubscribeOnMainThread<DeleteCardMessage>(DeleteCardEventHandler, default(MvxReference), Deletetag);
            }
            const string transaction_tag = "ReloadViewModelTransactionTag";
            if (!_messenger.HasSubscriptionsForTag<TransactionResultMessage>(transaction_tag))
            {
                _token = _messenger.SubscribeOnMainThread<TransactionResultMessage>(OnTransactionResult, default(MvxReference), transaction_tag);
            }
            const string visa_checkout_tag = "VisaCheckoutResultTag";
            if (!_messenger.HasSubscriptionsForTag<VisaCheckoutResultMessage>(visa_checkout_tag))
            {
                _visaCheckoutToken = _messenger.SubscribeOnMainThread<VisaCheckoutResultMessage>(OnVisaCheckoutResult, default(MvxReference), visa_checkout_tag);
            }

            // The page reports toggle changes through Xamarin.Forms MessagingCenter instead of the
            // MvvmCross messenger. The new toggle value goes straight to
            // ConfigureUpdateAutoReloadStatus. This subscription is not guarded by a tag check.
            MessagingCenter.Subscribe<ReloadPage, bool>(this, "AutoReloadConfigToggled", (obj, isToggled) =>
            {
                ConfigureUpdateAutoReloadStatus(isToggled);
            });
        }

        /// <summary>
        /// Reloads denominations, then auto-reload status, one after the other. It then raises
        /// every property so bindings reflect the new activation state, for example the preload
        /// check behind the reload buttons.
        /// </summary>
        private async void OnActivationChange(NeedsActivationChangeMessage obj)
        {
            await LoadDenominations();
            await GetAutoReloadStatus();
            await RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// A loyalty change only refreshes denominations and their bonus labels; the auto-reload
        /// status is not read again.
        /// </summary>
        private async void OnLoyaltyEnabledChange(LoyaltyChangeMessage obj)
        {
            await LoadDenominations();
            await RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Deletes the card on a worker thread. Success shows a toast; failure logs and shows an
        /// alert. The busy indicator is cleared inside each branch before the message. In both
        /// cases the card list is rebuilt afterwards and the app navigates to HomeViewModel.
        /// </summary>
        private async void DeleteCardEventHandler(DeleteCardMessage obj)
        {
            SetBusy(true, "Deleting");
            await Task.Run(() =>
            {
                try
                {
                    // CardId comes from StoredCardViewModel.DeleteAction, which copies the tile's
                    // cardID into the message.
                    _accountService.DeleteCard(obj.CardId);
                    UserDialogs.Toast($"Card -{obj.CardId} deleted");
                    SetBusy(false, "Deleting");
                }
                catch (Exception ex)
                {
                    SetBusy(false, "Deleting");
                    Log.Log(MvxLogLevel.Error, () => "Error while deleting card ", ex);
                    UserDialogs.Alert(new AlertConfig() { Title = "Delete Error", Message = "Something went wrong while trying to delete card, please try again later. " });
                }
            });
            // This runs whatever the outcome, so the list is reloaded from the service even after
            // a failed delete.
            LoadStoredCards();
            await NavigationService.Navigate<HomeViewModel>();

        }
        /// <summary>
        /// Reacts to a published transaction outcome. Success clears the card and amount, refreshes
        /// balance data off the UI thread and rebuilds the card tiles. Failure and cancellation
        /// only show a red toast. Any other result value leaves the screen unchanged.
        /// </summary>
        private async void OnTransactionResult(TransactionResultMessage obj)
        {
            // Every toast in this handler stays up for five seconds.
            var dismissTimer = new TimeSpan(0, 0, 5);
            if (obj.Transactionresult == TransactionResultEnum.TRANSACTION_SUCCEEDED)
            {
                // Through its setter, SelectedCard also clears _visaCheckoutResultMessage, so no
                // Visa Checkout authorization survives a successful reload.
                SelectedCard = null;
                SelectedValue = 0;
                await Task.Run(() =>
                {
                    LoadBalancePoints(_accountService);
                });
                LoadStoredCards();
                UserDialogs.Toast("Reload successful", dismissTimer);


            }
            else if (obj.Transactionresult == TransactionResultEnum.TRANSACTION_FAILED)
            {
                var toastConfig = new ToastConfig("Reload failed")
                {
                    MessageTextColor = Color.Red,
                    Duration = dismissTimer
                };
                UserDialogs.Toast(toastConfig);
            }
            else if (obj.Transactionresult == TransactionResultEnum.TRANSACTION_CANCELLED)
            {
                var toastConfig = new ToastConfig("Reload cancelled")
                {
                    MessageTextColor = Color.Red,
                    Duration = dismissTimer
                };
                UserDialogs.Toast(toastConfig);
            }
        }

        /// <summary>
        /// Handles the outcome of the Visa Checkout screen. Only success changes state: the result
        /// is stored, card tiles are deselected and auto-reload is switched off on screen. Failure
        /// and cancellation just show a red five-second toast.
        /// </summary>
        private async void OnVisaCheckoutResult(VisaCheckoutResultMessage obj)
        {
            var dismissTimer = new TimeSpan(0, 0, 5);
            switch (obj.VisaCheckoutResult)
            {
                case VisaCheckoutViewModel.VisaCheckoutResultEnum.VISA_CHECKOUT_SUCCEEDED:
                    await Task.Run(() =>
                    {
                        // Storing the message makes ReloadCommand take the Visa Checkout charge
                        // path and turns VisaCheckoutBackgroundColor to SelectedColor on the next
                        // property refresh.
                        _visaCheckoutResultMessage = obj;
                        // Every card tile is deselected, so the authorization becomes the only
                        // payment choice.
                        StoredCards.ForEach(x => x.Selected = false);

                        // Called with false, ConfigureUpdateAutoReloadStatus disables server-side
                        // auto-reload when the last read settings had it enabled. Otherwise it
                        // only clears the toggle.
                        ConfigureUpdateAutoReloadStatus(false);
                        IsAutoReloadEnabled = false;
                        SelectedThreshold = "";

                        RaiseAllPropertiesChanged();
                    });
                    UserDialogs.Toast("Authorization successful", dismissTimer);
                    break;
                case VisaCheckoutViewModel.VisaCheckoutResultEnum.VISA_CHECKOUT_FAILED:
                    var failedResult = new ToastConfig("Authorization failed")
                    {
                        MessageTextColor = Color.Red,
                        Duration = dismissTimer
                    };
                    UserDialogs.Toast(failedResult);
                    break;
                case VisaCheckoutViewModel.VisaCheckoutResultEnum.VISA_CHECKOUT_CANCELLED:
                    var cancelledResult = new ToastConfig("Authorization cancelled")
                    {
                        MessageTextColor = Color.Red,
                        Duration = dismissTimer
                    };
                    UserDialogs.Toast(cancelledResult);
                    break;
            }
        }


        /// <summary>
        /// Sent with every charge request. It falls back to a single space when no profile is
        /// loaded.
        /// </summary>
        public string Scancode => UserProfile != null ? UserProfile.MobileScancode : " ";

        /// <summary>
        /// Builds a new command object on each read. The integer parameter is the tile amount,
        /// which SetColors stores in SelectedValue. Example: tapping the 20 tile gives
        /// SelectedValue 20, TwentyDollarColor becomes SelectedColor and ButtonText becomes "Reload
        /// $ 20".
        /// </summary>
        public IMvxAsyncCommand<int> SelectReloadCommand
        {
            get
            {
                return new MvxAsyncCommand<int>(async (selected) =>
                {
                    SetColors(selected);
                });
            }
        }
        /// <summary>
        /// Ignores its string parameter and works from SelectedCard, which the view sets. Only
        /// tiles whose LastFour matches the chosen one are marked Selected. Choosing the add-card
        /// tile deselects every tile and then starts the add-card flow if the preload check passes.
        /// A null SelectedCard does nothing.
        /// </summary>
        public IMvxAsyncCommand<string> SelectCardCommand
        {
            get
            {
                return new MvxAsyncCommand<string>(async (selected) =>
                {
                    if (SelectedCard != null)
                    {
                        // The add-card tile's LastFour is the raw sentinel while real cards carry
                        // a leading '-', so this test is true only for the add-card tile.
                        bool addNewCardSelected = SelectedCard.LastFour == ADD_NEW_CARD;

                        foreach (var storedCard in StoredCards)
                        {
                            // Matching is by LastFour text, so stored cards sharing the same last
                            // four digits are all marked Selected together.
                            if (storedCard.LastFour == SelectedCard.LastFour && !addNewCardSelected)
                            {
                                storedCard.Selected = true;
                            }
                            else
                            {
                                storedCard.Selected = false;
                            }
                        }

                        if (addNewCardSelected)
                        {
                            //call check for auto preload
                            if (!CheckIfPreload())
                            {
                                UserDialogs.Alert("This Card is already Preloaded. Please activate this card to reload.", "Reload Error");
                            }
                            else
                            {
                                await AddCardCommand.ExecuteAsync();
                            }
                        }


                        //Enable Autoreload if card is selected irrespective of visa checkout or saved cards
                        IsAutoReloadEnabled = true;

                        await base.RaiseAllPropertiesChanged();
                    }
                }, (s) => true);
            }
        }

        /// <summary>
        /// Refuses while the auto-reload toggle is on, and requires a reload amount because
        /// AddCardViewModel receives SelectedValue as its navigation parameter. The busy indicator
        /// covers the whole navigation await.
        /// </summary>
        public IMvxAsyncCommand AddCardCommand
        {
            get
            {
                return new MvxAsyncCommand(async () =>
                   {
                       if (AutoReloadToggleStatus)
                       {
                           UserDialogs.Alert("Please select stored card to configure AutoReload.", "Error", "Ok");
                           return;
                       }

                       if (SelectedValue <= 0)
                       {
                           UserDialogs.Alert("Please select a reload denomination in order to add a card.", "Select Reload Amount");
                       }
                       else
                       {
                           SetBusy(true, string.Empty);
                           await NavigationService.Navigate<AddCardViewModel, int>(SelectedValue);
                           SetBusy(false, string.Empty);
                       }
                   }, () =>
                   {
                       return true;
                   }); ;
            }
        }

        /// <summary>
        /// Opens VisaCheckoutViewModel with SelectedValue as its parameter. Results arrive as
        /// VisaCheckoutResultMessage and are handled by OnVisaCheckoutResult.
        /// </summary>
        public IMvxAsyncCommand<string> SelectVisaCheckoutCommand
        {
            get
            {
                return new MvxAsyncCommand<string>(async (selected) =>
                {
                    SetBusy(true, string.Empty);
                    await NavigationService.Navigate<VisaCheckoutViewModel, int>(SelectedValue);
                    SetBusy(false, string.Empty);
                }, (s) => true);
            }
        }

        /// <summary>
        /// With the auto-reload toggle on, the button saves auto-reload settings instead of
        /// charging. Otherwise it checks preload state, amount and payment choice, then charges
        /// either the successful Visa Checkout authorization or the selected stored card on a
        /// worker thread.
        /// </summary>
        public IMvxAsyncCommand ReloadCommand
        {
            get
            {
                return new MvxAsyncCommand(async () =>
                {
                    if (AutoReloadToggleStatus)
                    {
                        await ConfigureUpdateAutoReload(AutoReloadToggleStatus);
                    }
                    else
                    {
                        // The selected tile is captured before the worker thread starts, so the
                        // charge uses the card that was selected when the button was tapped.
                        var selectedCard = StoredCards.FirstOrDefault(x => x.Selected);
                        //preload disabled card check
                        if (!CheckIfPreload())
                        {
                            UserDialogs.Alert("This Card is already Preloaded. Please activate this card to reload.", "Reload Error");
                        }

                        else if (SelectedValue <= 0 || ((selectedCard == null || selectedCard.LastFour == ADD_NEW_CARD) && (_visaCheckoutResultMessage == null || _visaCheckoutResultMessage.VisaCheckoutResult != VisaCheckoutViewModel.VisaCheckoutResultEnum.VISA_CHECKOUT_SUCCEEDED)))
                        {
                            UserDialogs.Alert("Please select a denomination and a payment option to Reload.", "Reload Error");
                        }
                        else
                        {
                            SetBusy(true, "Reloading");
                            await Task.Run(() =>
                            {
                                try
                                {
                                    ChargeStoredCardResponse response = null;

                                    // A successful Visa Checkout takes priority over any selected
                                    // stored card.
                                    if (_visaCheckoutResultMessage != null && _visaCheckoutResultMessage.VisaCheckoutResult == VisaCheckoutViewModel.VisaCheckoutResultEnum.VISA_CHECKOUT_SUCCEEDED)
                                    {
                                        //execute visa checkout
                                        response = _accountService.ChargeVisaCheckout(_visaCheckoutResultMessage.CallId, SelectedValue.ToString(), Scancode);
                                    }
                                    else if (selectedCard != null)
                                    {
                                        // The amount is sent as the tile value in text form, so 20
                                        // is sent as "20".
                                        response = _accountService.ChargeStoredCard(selectedCard.SelectedCardResponse.cardID, SelectedValue.ToString(), Scancode);
                                    }

                                    SetBusy(false, "Reloading");
                                    // A null response, from the service or because neither branch
                                    // ran, is reported exactly like a declined charge.
                                    if (response == null || !response.Approved)
                                    {
                                        UserDialogs.Alert("There was a problem while trying to reload - Please try again later.", "Reload Error");
                                    }
                                    else
                                    {
                                        // Success resets the card flags, the amount and the Visa
                                        // Checkout state so the next reload starts empty. It then
                                        // shows the service's message and calls LoadBalancePoints,
                                        // all still on the worker thread.
                                        StoredCards.ForEach(x => x.Selected = false);
                                        SelectedValue = 0;
                                        _visaCheckoutResultMessage = null;
                                        RaiseAllPropertiesChanged();

                                        UserDialogs.Toast(response.Message);

                                        LoadBalancePoints(_accountService);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    SetBusy(false, "Reloading");
                                    Log.Log(MvxLogLevel.Error, () => "There was a problem while trying to reload-", ex);
                                    UserDialogs.Alert("There was a problem while trying to reload - Please try again later.", "Reload Error");
                                }
                            });

                        }
                    }
                }, () =>
                {
                    return true;
                });
            }
        }

        /// <summary>
        /// Returns false only when the card still needs activation and already holds a positive
        /// balance; callers then refuse to reload. Example: NeedsActivation true with UserBalance
        /// 5.00 gives false, while UserBalance 0 gives true.
        /// </summary>
        public bool CheckIfPreload()
        {
            if (NeedsActivation && UserBalance > decimal.Zero)
            {
                return false;
            }

            return true;

        }


        /// <summary>
        /// Each time the view appears, the base handling runs first and then UI property changes
        /// are raised.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();
            RaiseUIPropertyChanges();
        }



        private ReloadData _reloadData;
        public ReloadData SelectedReloadData
        {
            get { return _reloadData; }
            set
            {
                if (Equals(_reloadData, value))
                    return;
                _reloadData = value;
                RaisePropertyChanged(nameof(SelectedReloadData));
            }
        }

        /// <summary>
        /// Order matters here. LoadStoredCards fills StoredCards and storedCardsResponse,
        /// EnableAutoReload reads the raw list, and GetAutoReloadStatus then builds the status
        /// message, which reads both lists and IsAutoReloadEnabled.
        /// </summary>
        public override async Task Initialize()
        {
            LoadStoredCards();
            EnableAutoReload(storedCardsResponse);
            await LoadDenominations();
            await GetAutoReloadStatus();

            // Returning true keeps the timer firing every Settings.RefreshSeconds. The first tick
            // on which NeedsDataRefresh is false returns false and stops the timer for good;
            // nothing here restarts it.
            Device.StartTimer(TimeSpan.FromSeconds(Settings.RefreshSeconds), () =>
            {
                if (Settings.NeedsDataRefresh)
                {
                    RaisePropertyChanged("UserBalance");
                    RaisePropertyChanged("UserPoints");
                    RaisePropertyChanged("IsErroredBalanceResponse");
                    return true;
                }
                return false;
            });

            await base.Initialize();
        }

        /// <summary>
        /// Last auto-recharge settings read from or written to the service.
        /// ConfigureUpdateAutoReloadStatus and DisableAutoReloadForUser check its
        /// AutoRechargeEnabled, and a null value counts as disabled.
        /// </summary>
        private GetAutoRechargeSettingsResponse _autoReloadResponse;
        public GetAutoRechargeSettingsResponse AutoReloadResponse
        {
            get
            {
                return _autoReloadResponse;
            }
            private set
            {
                if (object.Equals(_autoReloadResponse, value))
                    return;
                _autoReloadResponse = value;
                RaisePropertyChanged(nameof(AutoReloadResponse));
            }
        }

        /// <summary>
        /// Runs the service call on a worker thread. A null result leaves the status label and
        /// message unchanged, so SetAutoReloadStatus never sees null from this path.
        /// </summary>
        private async Task GetAutoReloadStatus()
        {
            await Task.Run(() =>
            {
                AutoReloadResponse = _accountService.GetAutoReloadStatus();
                if (AutoReloadResponse != null)
                {
                    SetAutoReloadStatus(AutoReloadResponse);
                }
            });
        }

        /// <summary>
        /// Holds either "Active" or "Inactive". The setter also raises AutoReloadStatusColor, which
        /// compares against the exact text "Active".
        /// </summary>
        private string _autoReloadStatus = "Inactive";
        public string AutoReloadStatus
        {
            get
            {
                return _autoReloadStatus;
            }
            set
            {
                if (string.Equals(_autoReloadStatus, value, System.StringComparison.Ordinal))
                    return;

                _autoReloadStatus = value;
                RaisePropertyChanged(nameof(AutoReloadStatusColor));
                RaisePropertyChanged(nameof(AutoReloadStatus));
            }
        }

        /// <summary>
        /// Public fields rather than properties, so assigning them raises no change notification.
        /// </summary>
        public Color AutoReloadActiveColor = Color.FromHex("#009900");
        public Color AutoReloadInactiveColor = Color.FromHex("#FF0000");


        string _autoReloadMsg = "";
        public string AutoReloadMsg
        {
            get
            {
                return _autoReloadMsg;
            }
            set
            {
                if (string.Equals(_autoReloadMsg, value, System.StringComparison.Ordinal))
                    return;

                _autoReloadMsg = value;
                RaisePropertyChanged(nameof(AutoReloadMsg));
            }
        }

        /// <summary>
        /// When true, ReloadCommand saves auto-reload settings and ButtonText reads "Auto-Reload",
        /// which is why the setter also raises ButtonText.
        /// </summary>
        private bool _autoReloadConfig;
        public bool AutoReloadToggleStatus
        {
            get
            {
                return _autoReloadConfig;
            }
            set
            {
                if (_autoReloadConfig == value)
                    return;
                _autoReloadConfig = value;
                RaisePropertyChanged(nameof(ButtonText));
                RaisePropertyChanged(nameof(AutoReloadToggleStatus));
            }
        }

        /// <summary>
        /// This class only ever assigns true: when the server reports an enabled configuration with
        /// a card, and when disabling fails.
        /// </summary>
        private bool _autoReloadConfigSet;
        public bool AutoReloadConfigStatus
        {
            get
            {
                return _autoReloadConfigSet;
            }
            set
            {
                if (_autoReloadConfigSet == value)
                    return;
                _autoReloadConfigSet = value;
                RaisePropertyChanged(nameof(AutoReloadConfigStatus));
            }
        }

        /// <summary>
        /// Starts true. EnableAutoReload sets it from whether any stored cards exist, and a
        /// successful Visa Checkout sets it false. When it is false and auto-reload is inactive,
        /// SetAutoReloadStatus shows the add-stored-card hint.
        /// </summary>
        private bool _autoReloadEnabled = true;
        public bool IsAutoReloadEnabled
        {
            get
            {
                return _autoReloadEnabled;
            }
            set
            {
                if (_autoReloadEnabled == value)
                    return;
                _autoReloadEnabled = value;

                RaisePropertyChanged(nameof(IsAutoReloadEnabled));
            }
        }

        /// <summary>
        /// Receives the page toggle value. Switching off while the last read settings say enabled
        /// goes to DisableAutoReloadForUser, which clears the toggle itself on success. Every other
        /// case, including a true value, sets AutoReloadToggleStatus to false.
        /// </summary>
        public void ConfigureUpdateAutoReloadStatus(Boolean isToggled)
        {
            if (!isToggled)
            {
                // A null AutoReloadResponse counts as not enabled.
                if (AutoReloadResponse?.AutoRechargeEnabled ?? false)
                {
                    DisableAutoReloadForUser();
                    return;
                }
            }

            AutoReloadToggleStatus = false;

        }


        /// <summary>
        /// Builds the status label and message from a settings response. The card named is the
        /// selected tile's LastFour, or else the stored card flagged isAutoChargeCard. "Active"
        /// needs both an enabled setting and a found card; otherwise the toggle is cleared.
        /// </summary>
        private void SetAutoReloadStatus(GetAutoRechargeSettingsResponse autoReloadResponse)
        {
            if (autoReloadResponse == null)
            {
                UserDialogs.Alert("Error retrieving AutoReload settings", "Error", "Ok");
                return;
            }

            // A tile's LastFour carries a leading '-' while the fallback from storedCardsResponse
            // is raw. With last four 4321 the message therefore reads "ending in -4321" from a
            // selected tile and "ending in 4321" from the fallback.
            string cardNumber = StoredCards.FirstOrDefault(x => x.Selected)?.LastFour;

            if (cardNumber == null)
            {
                cardNumber = storedCardsResponse.FirstOrDefault(x => x.isAutoChargeCard)?.lastFour;
            }

            if (autoReloadResponse.AutoRechargeEnabled && cardNumber != null)
            {
                AutoReloadStatus = "Active";
                // Both amounts are converted to decimal and rounded to two places away from zero.
                // Example: a ReloadAmount of 20 and a ReloadThreshold of 10.005 render as $20 and
                // $10.01.
                AutoReloadMsg = string.Format("USD ${0} will be added to your account when your balance hits ${1} from card ending in {2}.", decimal.Round(Convert.ToDecimal(autoReloadResponse.ReloadAmount), 2, MidpointRounding.AwayFromZero), decimal.Round(Convert.ToDecimal(autoReloadResponse.ReloadThreshold), 2, MidpointRounding.AwayFromZero), cardNumber);
                AutoReloadToggleStatus = true;
                AutoReloadConfigStatus = true;
            }
            else
            {
                AutoReloadStatus = "Inactive";
                if (!IsAutoReloadEnabled)
                {
                    AutoReloadMsg = "**Add Stored Credit Card to Configure Auto-Reload.";
                }
                else
                {
                    AutoReloadMsg = "";
                }
                AutoReloadToggleStatus = false;
            }
        }

        public Color AutoReloadStatusColor
        {
            get
            {
                if (string.Equals(AutoReloadStatus, "Active", StringComparison.Ordinal))
                {
                    return AutoReloadActiveColor;
                }
                else
                {
                    return AutoReloadInactiveColor;
                }
            }
        }

        /// <summary>
        /// Parsed from SelectedThreshold in ConfigureUpdateAutoReload and sent as text in the
        /// settings request.
        /// </summary>
        private decimal _thresholdAmount = decimal.Zero;
        public decimal ThresholdAmount
        {
            get
            {
                return _thresholdAmount;
            }
            set
            {
                if (decimal.Equals(_thresholdAmount, value))
                    return;
                _thresholdAmount = value;
                RaisePropertyChanged(nameof(ThresholdAmount));
            }
        }

        /// <summary>
        /// Empty means no threshold has been picked. ResetSelectionForAutoReload, a failed
        /// threshold check and a successful Visa Checkout all clear it.
        /// </summary>
        string _selectedThreshold = "";
        public string SelectedThreshold
        {
            get
            {
                return _selectedThreshold;
            }
            set
            {
                if (string.Equals(_selectedThreshold, value, System.StringComparison.Ordinal))
                    return;

                _selectedThreshold = value;
                RaisePropertyChanged(nameof(SelectedThreshold));
            }
        }

        /// <summary>
        /// Requires a non-empty threshold. Convert.ToDecimal throws out of this method when the
        /// text is not a number. The threshold is parsed before the settings update starts.
        /// </summary>
        private async Task ConfigureUpdateAutoReload(Boolean isToggled)
        {
            if (isToggled && SelectedThreshold is string s && !string.IsNullOrEmpty(s))
            {
                ThresholdAmount = Convert.ToDecimal(SelectedThreshold);
                await UpdateAutoReloadSettingsForUser();
                Console.WriteLine(SelectedThreshold);
            }
            else
            {
                UserDialogs.Alert("Please select Reload Amount, Stored Card and Threshold amount to configure Auto-Reload.", "Select Threshold Amount", "Ok");
            }
        }

        /// <summary>
        /// Checks the amount, then the selected card, then the threshold, and alerts about the
        /// first one missing. Only when all three are set does it ask the user to confirm, and a
        /// declined confirmation resets the selections before the result is returned.
        /// </summary>
        private Task<bool> ConfirmAutoReloadUpdate()
        {
            var storedCard = StoredCards.FirstOrDefault(x => x.Selected);
            if (SelectedValue <= 0)
            {
                UserDialogs.Alert("Please select Reload amount to configure Auto-Reload.", "Select Reload Amount", "Ok");
                return Task.FromResult(false);

            }
            else if (storedCard == null)
            {
                UserDialogs.Alert("Please select Stored Card to configure Auto-Reload.", "Select Stored Card", "Ok");
                return Task.FromResult(false);
            }
            else if (ThresholdAmount <= decimal.Zero)
            {
                UserDialogs.Alert("Please select Threshold amount to configure Auto-Reload.", "Select Threshold Amount", "Ok");
                SelectedThreshold = "";
                return Task.FromResult(false);
            }
            else if (SelectedValue > 0 && storedCard != null && ThresholdAmount > decimal.Zero)
            {
                // Example: card ending 4321, SelectedValue 20 and ThresholdAmount 10 give
                // "...charged $20 when my market card account balance is at or below $10."
                string text = String.Format("I authorize my credit card ending in {0} to be charged ${1} when my market card account balance is at or below ${2}.", storedCard.SelectedCardResponse.lastFour, SelectedValue.ToString(), ThresholdAmount.ToString());
                var task = UserDialogs.ConfirmAsync(text, "Confirm Auto-Reload Selection", "Confirm", "Cancel");

                // Reading Result waits for the user's answer. This method is reached from the
                // worker thread started in UpdateAutoReloadSettingsForUser.
                if (!task.Result) ResetSelectionForAutoReload();
                return task;
            }
            else return Task.FromResult(false);
        }

        /// <summary>
        /// The whole flow runs on a worker thread. It refuses while the card needs activation, asks
        /// the user to confirm, then sends the settings. A non-null response is mirrored into
        /// AutoReloadResponse so the status shown matches the server. Any exception is alerted,
        /// logged and followed by a selection reset.
        /// </summary>
        private async Task UpdateAutoReloadSettingsForUser()
        {
            await Task.Run(async () =>
            {
                try
                {
                    if (NeedsActivation)
                    {
                        UserDialogs.Alert("Please Activate your card at kiosk to configure Auto-Reload for your account.", "Error", "Ok");
                        ResetSelectionForAutoReload();
                        return;
                    }

                    if (await ConfirmAutoReloadUpdate())
                    {
                        var storedCard = StoredCards.FirstOrDefault(x => x.Selected);

                        // When entered from ReloadCommand the toggle is on, so the request enables
                        // auto-recharge with the selected card, amount and threshold as text.
                        SetAutoRechargeSettingsRequest request = new SetAutoRechargeSettingsRequest()
                        {
                            AutoRechargeEnabled = AutoReloadToggleStatus,
                            CardID = storedCard.SelectedCardResponse.cardID,
                            ReloadAmount = SelectedValue.ToString(),
                            ReloadThreshold = ThresholdAmount.ToString()
                        };

                        var response = _accountService.SetAutoRechargeSettings(request);
                        if (response != null)
                        {
                            UserDialogs.Toast("Auto-Reload Successfully Configured.");

                            // The set response is copied into a GetAutoRechargeSettingsResponse so
                            // SetAutoReloadStatus can treat it like a fresh read.
                            GetAutoRechargeSettingsResponse autoReloadSettings = new GetAutoRechargeSettingsResponse()
                            {
                                AutoRechargeEnabled = response.AutoRechargeEnabled,
                                CardID = response.CardID,
                                ReloadAmount = response.ReloadAmount,
                                ReloadThreshold = response.ReloadThreshold
                            };
                            AutoReloadResponse = autoReloadSettings;
                            // The status is built before the reset, while the chosen tile is still
                            // marked Selected, so the message names the card just configured.
                            SetAutoReloadStatus(autoReloadSettings);
                            ResetSelectionForAutoReload();
                            await RaiseAllPropertiesChanged();
                        }
                    }
                }
                catch (Exception ex)
                {
                    UserDialogs.Alert("Error in setting Auto-Reload, please try again later.", "Error", "Ok");
                    Log.ErrorException("Error while updating Auto-Reload", ex);
                    ResetSelectionForAutoReload();
                    await RaiseAllPropertiesChanged();
                }
            });
        }

        /// <summary>
        /// Clears amount, threshold and every tile's Selected flag; tile colors and the delete
        /// buttons follow through their setters.
        /// </summary>
        public void ResetSelectionForAutoReload()
        {
            SelectedValue = 0;
            SelectedThreshold = "";
            StoredCards.ForEach(x =>
            {
                x.Selected = false;
            });
        }

        /// <summary>
        /// This does nothing unless the server last reported auto-reload as enabled.
        /// </summary>
        public void DisableAutoReloadForUser()
        {
            if (AutoReloadResponse?.AutoRechargeEnabled ?? false)
            {
                try
                {
                    // Disabling sends zeros as text for card, amount and threshold, along with the
                    // disabled flag.
                    SetAutoRechargeSettingsRequest request = new SetAutoRechargeSettingsRequest()
                    {
                        AutoRechargeEnabled = false,
                        CardID = "0",
                        ReloadAmount = "0",
                        ReloadThreshold = "0"
                    };

                    var response = _accountService.SetAutoRechargeSettings(request);
                    if (response != null)
                    {
                        UserDialogs.Toast("Auto-Reload Disabled for the Market user.");
                        AutoReloadToggleStatus = false;

                        GetAutoRechargeSettingsResponse autoReloadSettings = new GetAutoRechargeSettingsResponse()
                        {
                            AutoRechargeEnabled = response.AutoRechargeEnabled,
                            CardID = response.CardID,
                            ReloadAmount = response.ReloadAmount,
                            ReloadThreshold = response.ReloadThreshold
                        };

                        // Storing the server's answer means a second call does nothing once the
                        // server reports auto-recharge as disabled.
                        AutoReloadResponse = autoReloadSettings;
                        SetAutoReloadStatus(autoReloadSettings);
                    }
                }
                catch (Exception ex)
                {
                    UserDialogs.Alert("Error in disabling Auto-Reload, please try again later.", "Error", "Ok");
                    Log.ErrorException("Error while disabling Auto-Reload.", ex);
                    // On failure the configuration is reported as still set.
                    AutoReloadConfigStatus = true;
                }
            }
        }

        /// <summary>
        /// One or more stored cards enables auto-reload; a null or empty list disables it. It takes
        /// the raw service list, which, unlike StoredCards, has no add-card entry.
        /// </summary>
        public void EnableAutoReload(List<GetStoredCardsResponse> storedCards)
        {
            if (storedCards != null && storedCards.Count >= 1)
            {
                IsAutoReloadEnabled = true;
            }
            else
            {
                IsAutoReloadEnabled = false;
            }
        }

        /// <summary>
        /// Fetches denominations on a worker thread and fills the three tile bonus labels from
        /// them.
        /// </summary>
        private async Task LoadDenominations()
        {
            await Task.Run(() =>
            {
                DenominationResponse = _accountService.GetReloadDenominations();
                SetReloadDenominations(DenominationResponse);
            });
        }


        /// <summary>
        /// Raw list from GetStoredCards, kept alongside StoredCards. SetAutoReloadStatus falls back
        /// to its isAutoChargeCard flag, and EnableAutoReload counts it.
        /// </summary>
        private List<GetStoredCardsResponse> _storedCardsResponse;
        private List<GetStoredCardsResponse> storedCardsResponse
        {
            get
            {
                return _storedCardsResponse;
            }
            set
            {
                if (Equals(_storedCardsResponse, value))
                    return;
                _storedCardsResponse = value;
                RaisePropertyChanged(nameof(storedCardsResponse));
            }
        }

        /// <summary>
        /// Replaces StoredCards with a fresh list: one tile per stored card, then the add-card tile
        /// last. New tiles start unselected. If GetStoredCards throws or returns null, the catch
        /// shows a toast and StoredCards keeps the empty list just assigned.
        /// </summary>
        private void LoadStoredCards()
        {
            try
            {
                StoredCards = new List<StoredCardViewModel>();
                storedCardsResponse = _accountService.GetStoredCards();
                foreach (GetStoredCardsResponse response in storedCardsResponse)
                {
                    StoredCards.Add(new StoredCardViewModel(response, _accountService));
                }

                StoredCards.Add(new StoredCardViewModel(new GetStoredCardsResponse() { lastFour = ADD_NEW_CARD }, _accountService));

                // Capacity is the list's allocated size, not its item count. With two stored cards
                // plus the add-card tile the list holds 3 items at capacity 4, giving an array of
                // 5. Only the first slot is set to SelectedColor; the others keep the type's
                // default.
                CardColors = new Color[StoredCards.Capacity + 1];
                CardColors[0] = SelectedColor;

                // Property notifications from this load are posted to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    RaiseAllPropertiesChanged();
                });

            }
            catch (Exception ex)
            {
                UserDialogs.Toast("Error while retrieving stored cards");
                Log.ErrorException("Error when retrieving balance", ex);
            }
            // Raised after the try/catch, so the view is notified of the list even when loading
            // failed.
            RaisePropertyChanged(nameof(StoredCards));
        }

        /// <summary>
        /// Sets a tile's bonus label when a denomination equals that tile's value; denominations
        /// that match no tile are ignored, and with duplicates the last one wins. The bonus is
        /// divided by 100 and formatted with up to two decimals, so a bonusAmount of 500 shows "$5
        /// Bonus".
        /// </summary>
        private void SetReloadDenominations(GetReloadDenominationsResponse denoms)
        {
            if (denoms.reloadDenominationsWithBonuses != null)
            {
                foreach (reloadDenominationsWithBonuses r in denoms.reloadDenominationsWithBonuses)
                {
                    if (r.denomination == FIRST_TILE_VALUE)
                    {
                        FirstTileBonus = $"${(r.bonusAmount / 100).ToString("0.##")} Bonus";
                    }
                    if (r.denomination == SECOND_TILE_VALUE)
                    {
                        SecondTileBonus = $"${(r.bonusAmount / 100).ToString("0.##")} Bonus";
                    }
                    if (r.denomination == THIRD_TILE_VALUE)
                    {
                        ThirdTileBonus = $"${(r.bonusAmount / 100).ToString("0.##")} Bonus";
                    }
                }              
            }
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Starts as spaces and stays that way when no denomination matches the first tile.
        /// </summary>
        private string _firstTileBonus = "    ";
        public string FirstTileBonus
        {
            get
            {
                return _firstTileBonus;
            }
            set
            {
                if (string.Equals(_firstTileBonus, value, System.StringComparison.Ordinal))
                    return;
                _firstTileBonus = value;
                RaisePropertyChanged(nameof(FirstTileBonus));
            }
        }


        private string _secondTileBonus = "    ";
        public string SecondTileBonus
        {
            get
            {
                return _secondTileBonus;
            }
            set
            {
                if (string.Equals(_secondTileBonus, value, System.StringComparison.Ordinal))
                    return;
                _secondTileBonus = value;
                RaisePropertyChanged(nameof(SecondTileBonus));
            }
        }

        private string _thirdTileBonus = "   ";
        public string ThirdTileBonus
        {
            get
            {
                return _thirdTileBonus;
            }
            set
            {
                if (string.Equals(_thirdTileBonus, value, System.StringComparison.Ordinal))
                    return;
                _thirdTileBonus = value;
                RaisePropertyChanged(nameof(ThirdTileBonus));
            }
        }

        /// <summary>
        /// The tiles swap these two colors. The selected tile gets SelectedColor as background and
        /// UnSelectedColor as text; the others get the reverse.
        /// </summary>
        public Color SelectedColor = Color.FromHex("#5CB986");
        public Color UnSelectedColor = Color.White;

        private Color[] _cardColors;
        public Color[] CardColors
        {
            get
            {
                return _cardColors;
            }
            set
            {
                if (Equals(_cardColors, value))
                    return;
                _cardColors = value;
                RaisePropertyChanged(nameof(CardColors));
            }
        }

        /// <summary>
        /// Compares against FIRST_TILE_VALUE, so changing that field moves the highlight with it.
        /// </summary>
        public Color TenDollarColor
        {
            get
            {
                if (SelectedValue == FIRST_TILE_VALUE)
                {
                    return SelectedColor;
                }
                else
                {
                    return UnSelectedColor;
                }
            }
        }

        public Color TenDollarTextColor
        {
            get
            {
                if (SelectedValue == FIRST_TILE_VALUE)
                {
                    return UnSelectedColor;
                }
                else
                {
                    return SelectedColor;
                }
            }
        }

        public Color ReloadSelectedColor => UnSelectedColor;

        public Color TwentyDollarColor
        {
            get
            {
                if (SelectedValue == SECOND_TILE_VALUE)
                {
                    return SelectedColor;
                }
                else
                {
                    return UnSelectedColor;
                }
            }
        }

        /// <summary>
        /// SelectedValue's setter raises this property by this exact name, so a rename has to
        /// change both places.
        /// </summary>
        public Color TwenyDollarTextColor
        {
            get
            {
                if (SelectedValue == SECOND_TILE_VALUE)
                {
                    return UnSelectedColor;
                }
                else
                {
                    return SelectedColor;
                }
            }
        }

        public Color FiftyDollarColor
        {
            get
            {
                if (SelectedValue == THIRD_TILE_VALUE)
                {
                    return SelectedColor;
                }
                else
                {
                    return UnSelectedColor;
                }
            }
        }

        public Color FiftyDollarTextColor
        {
            get
            {
                if (SelectedValue == THIRD_TILE_VALUE)
                {
                    return UnSelectedColor;
                }
                else
                {
                    return SelectedColor;
                }
            }
        }

        /// <summary>
        /// Highlights the Visa Checkout option only while a successful result is stored. No setter
        /// raises this property by name; it updates through the RaiseAllPropertiesChanged calls
        /// that follow each change of _visaCheckoutResultMessage.
        /// </summary>
        public Color VisaCheckoutBackgroundColor
        {
            get
            {
                if (_visaCheckoutResultMessage?.VisaCheckoutResult == VisaCheckoutViewModel.VisaCheckoutResultEnum.VISA_CHECKOUT_SUCCEEDED)
                {
                    return SelectedColor;
                }
                else
                {
                    return UnSelectedColor;
                }
            }
        }

        /// <summary>
        /// Passes the current SelectedValue to the account service and refreshes every binding.
        /// Errors are toasted and logged.
        /// </summary>
        public void GetGGEParams()
        {
            try
            {
                _accountService.GetGGEParams(SelectedValue);
                RaiseAllPropertiesChanged();
            }
            catch (Exception ex)
            {
                UserDialogs.Toast("Error while retrieving stored cards");
                Log.ErrorException("Error when retrieving balance", ex);
            }
        }

        private int _selectedValue;
        /// <summary>
        /// Zero means no amount is chosen, and the commands test for a value of zero or less. The
        /// setter raises every tile color and ButtonText because all of them are computed from this
        /// value.
        /// </summary>
        public int SelectedValue
        {
            get
            {
                return _selectedValue;
            }
            set
            {
                if (_selectedValue == value)
                    return;
                _selectedValue = value;
                RaisePropertyChanged(nameof(TenDollarColor));
                RaisePropertyChanged(nameof(TenDollarTextColor));
                RaisePropertyChanged(nameof(TwentyDollarColor));
                RaisePropertyChanged(nameof(TwenyDollarTextColor));
                RaisePropertyChanged(nameof(FiftyDollarColor));
                RaisePropertyChanged(nameof(FiftyDollarTextColor));
                RaisePropertyChanged(nameof(ButtonText));
                RaisePropertyChanged(nameof(SelectedValue));
            }
        }

        /// <summary>
        /// On top of the targeted notifications from SelectedValue, this raises every property.
        /// </summary>
        private void SetColors(int amount)
        {
            SelectedValue = amount;
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Examples: 0 with the toggle off gives "Reload", and 20 with the toggle off gives "Reload
        /// $ 20". With the toggle on the result is "Auto-Reload" for any amount, and a negative
        /// amount with the toggle off also falls through to "Auto-Reload".
        /// </summary>
        public string ButtonText
        {
            get
            {
                if (SelectedValue == 0 && !AutoReloadToggleStatus)
                {
                    return "Reload";
                }
                else if (SelectedValue > 0 && !AutoReloadToggleStatus)
                {
                    return string.Format("Reload $ {0}", SelectedValue);
                }
                else
                {
                    return "Auto-Reload";
                }
            }
        }
        /// <summary>
        /// One tile in the stored-card list, either a real card or the trailing add-card entry.
        /// Tile sizes and fonts come from ScreenSizeFontSizeConverter. Deletion is confirmed here
        /// and then handed to ReloadViewModel as a DeleteCardMessage.
        /// </summary>
        public class StoredCardViewModel : MvxViewModel
        {
            /// <summary>
            /// Same color values as the outer view model's fields, held separately here.
            /// </summary>
            private Color SelectedColor = Color.FromHex("#5CB986");
            private Color UnSelectedColor = Color.White;
            private bool _showDeleteButton;
            private bool _selected;
            private GetStoredCardsResponse _selectedCardResponse;
            private IAccountService _accountService;
            private IUserDialogs _userDialogs;

            public StoredCardViewModel(GetStoredCardsResponse response, IAccountService accountService)
            {
                SelectedCardResponse = response;
                _accountService = accountService;
                // Dialogs are resolved from the container because LoadStoredCards builds tiles
                // with new and passes only the account service.
                _userDialogs = Mvx.IoCProvider.Resolve<IUserDialogs>();
            }

            /// <summary>
            /// Each read passes a fixed base size through ScreenSizeFontSizeConverter.
            /// </summary>
            public double TileHeight
            {
                get
                {
                    return ScreenSizeFontSizeConverter.Convert(100d);
                }
            }

            public double TileWidth
            {
                get
                {
                    return ScreenSizeFontSizeConverter.Convert(140d);
                }
            }

            public double ImgHeight
            {
                get
                {
                    return ScreenSizeFontSizeConverter.Convert(30d);
                }
            }

            public double CardTitleFontSize
            {
                get
                {
                    return ScreenSizeFontSizeConverter.Convert(NamedSize.Small, typeof(Label));
                }
            }

            public double CardRechargeFontSize
            {
                get
                {
                    return ScreenSizeFontSizeConverter.Convert(NamedSize.Micro, typeof(Label));
                }
            }

            public bool ShowDeleteButton
            {
                get
                {
                    return _showDeleteButton;
                }
                set
                {
                    if (_showDeleteButton == value)
                        return;
                    _showDeleteButton = value;
                    RaisePropertyChanged(nameof(ShowDeleteButton));
                }
            }

            /// <summary>
            /// Raises the dependent text and colors, then every property. The add-card tile never
            /// shows a delete button, because its LastFour equals the sentinel.
            /// </summary>
            public bool Selected
            {
                get
                {
                    return _selected;
                }
                set
                {
                    if (_selected == value)
                        return;
                    _selected = value;
                    RaisePropertyChanged(nameof(DeleteText));
                    RaisePropertyChanged(nameof(ButtonColor));
                    RaisePropertyChanged(nameof(BgColor));

                    if (LastFour != ADD_NEW_CARD)
                    {
                        ShowDeleteButton = value;
                    }

                    RaisePropertyChanged(nameof(Selected));
                    RaisePropertyChanged("BGColor");
                    RaisePropertyChanged(nameof(TextColor));
                    RaiseAllPropertiesChanged();
                }
            }

            /// <summary>
            /// Only asks for confirmation, with wording that depends on isAutoChargeCard. The
            /// delete itself happens in ReloadViewModel.DeleteCardEventHandler after DeleteAction
            /// publishes.
            /// </summary>
            public IMvxAsyncCommand DeleteCardCommand
            {
                get
                {
                    return new MvxAsyncCommand(async () =>
                    {
                        string title = "Remove:  " + LastFour;
                        StringBuilder message = new StringBuilder();

                        message.AppendLine("You are requesting that this payment method is to be removed from your member account. ");
                        if (SelectedCardResponse.isAutoChargeCard)
                        {
                            message.AppendLine("Your card is on file for automatic reload of funds to your member account, you will need to assign a new card for payment.");
                        }
                        else
                        {
                            message.AppendLine("If your card is on file for automatic reload of funds to your member account, you will need to assign a new card for payment.");
                        }

                        ConfirmConfig config = new ConfirmConfig()
                        {
                            OkText = "Confirm",
                            CancelText = "Cancel",
                            Message = message.ToString(),
                            Title = title,
                            OnAction = DeleteAction
                        };

                        _userDialogs.Confirm(config);
                    });
                }
            }

            /// <summary>
            /// Publishes through the container's messenger; ReloadViewModel receives it through its
            /// delete-tag subscription. Cancelling publishes nothing.
            /// </summary>
            private void DeleteAction(bool confirmation)
            {
                if (confirmation)
                {
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish<DeleteCardMessage>(new DeleteCardMessage(this)
                    {
                        CardId = SelectedCardResponse.cardID
                    });
                }
            }

            public string DeleteText
            {
                get
                {
                    if (Selected)
                    {
                        return "X";
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// A selected tile shows a red delete button; otherwise the button blends into the tile
            /// background.
            /// </summary>
            public Color ButtonColor
            {
                get
                {
                    if (Selected)
                    {
                        return Color.Red;
                    }
                    return BgColor;
                }
            }

            public Color BgColor
            {
                get
                {
                    if (Selected)
                    {
                        return SelectedColor;
                    }
                    return UnSelectedColor;
                }
            }

            /// <summary>
            /// Labels the card the server flags for automatic reload.
            /// </summary>
            public string AutoRechargeText
            {
                get
                {
                    if (SelectedCardResponse.isAutoChargeCard)
                    {
                        return "Auto Reload Card";
                    }
                    return string.Empty;
                }
            }

            public Color TextColor
            {
                get
                {
                    if (Selected)
                    {
                        return UnSelectedColor;
                    }
                    return SelectedColor;
                }
            }

            /// <summary>
            /// Real cards get a leading '-', so lastFour "4321" shows as "-4321". The add-card
            /// sentinel is returned unchanged, which every ADD_NEW_CARD comparison relies on. The
            /// value also appears in the delete dialog title.
            /// </summary>
            public string LastFour
            {
                get
                {
                    if (SelectedCardResponse.lastFour != ADD_NEW_CARD)
                    {
                        return $"-{SelectedCardResponse.lastFour}";
                    }
                    return SelectedCardResponse.lastFour;
                }
            }

            /// <summary>
            /// The image name comes from the lower-cased card type, so cardType "Visa" gives
            /// "ic_visa.png". The add-card tile or a missing response uses the plus image.
            /// </summary>
            public string ImageSource
            {
                get
                {
                    //Bind AddCard
                    if (SelectedCardResponse == null || SelectedCardResponse.lastFour == ADD_NEW_CARD)
                    {
                        return "ic_plus.png";
                    }
                   
                    return $"ic_{SelectedCardResponse.cardType.ToLower()}.png";
                }

            }

            /// <summary>
            /// The setter raises every property derived from the response: the auto-recharge label,
            /// last four and image.
            /// </summary>
            public GetStoredCardsResponse SelectedCardResponse
            {
                get
                {
                    return _selectedCardResponse;
                }
                set
                {
                    if (Equals(_selectedCardResponse, value))
                        return;

                    _selectedCardResponse = value;
                    RaisePropertyChanged(nameof(AutoRechargeText));
                    RaisePropertyChanged(nameof(LastFour));
                    RaisePropertyChanged(nameof(ImageSource));
                    RaisePropertyChanged(nameof(SelectedCardResponse));
                }
            }
        }

        private List<StoredCardViewModel> _storedCards;
        /// <summary>
        /// LoadStoredCards replaces the whole list, while other code only flips Selected on its
        /// items. A plain List raises no collection notifications, so LoadStoredCards raises
        /// StoredCards again after filling it.
        /// </summary>
        public List<StoredCardViewModel> StoredCards
        {
            get
            {
                return _storedCards;
            }
            set
            {
                if (Equals(_storedCards, value))
                    return;
                _storedCards = value;
                RaisePropertyChanged(nameof(StoredCards));
            }
        }

        private StoredCardViewModel _selectedCard;
        /// <summary>
        /// Tile selection set from the view. Any change, including the reset to null after a
        /// successful transaction, clears the stored Visa Checkout result so both payment choices
        /// are never active together, then raises every property.
        /// </summary>
        public StoredCardViewModel SelectedCard
        {
            get
            {
                return _selectedCard;
            }
            set
            {
                if (Equals(_selectedCard, value))
                    return;
                _selectedCard = value;
                RaisePropertyChanged(nameof(SelectedCard));

                _visaCheckoutResultMessage = null;
                RaiseAllPropertiesChanged();
            }
        }

        private GetReloadDenominationsResponse _denominationResponse;
        /// <summary>
        /// Assigned on the worker thread in LoadDenominations, and SetReloadDenominations reads it
        /// right after.
        /// </summary>
        public  GetReloadDenominationsResponse DenominationResponse
        {
            get
            {
                return _denominationResponse;
            }
            private set
            {
                if (Equals(_denominationResponse, value))
                    return;
                _denominationResponse = value;
                RaisePropertyChanged(nameof(DenominationResponse));
            }
        }
    }
}
