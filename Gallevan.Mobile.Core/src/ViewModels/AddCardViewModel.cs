/*
 * Prepares a card payment page for a given reload amount and reports its outcome. Prepare receives
 * the amount. Initialize then fetches gateway parameters for that amount synchronously from the
 * account service and exposes the target URL and a form body for the view to post. CloseWithResult
 * publishes a TransactionResultMessage with the result and amount, closes this page and navigates
 * to the home page.
 */
using Acr.UserDialogs;
using Gallevan.Mobile.Core.Helpers;
using Gallevan.Mobile.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class AddCardViewModel : ViewModelBase<int>
    {
        private IAccountService _accountService;
        private IMvxMessenger _messenger;
        public AddCardViewModel(IMvxNavigationService navigation, 
                    IMvxLogProvider mvxLogProvider, 
                    IAppSettings settings, 
                    IUserDialogs userDialogs,
                    IAccountService accountSvc,
                    IMvxMessenger messenger) : base(navigation, mvxLogProvider, settings, userDialogs)
        {
            _accountService = accountSvc;
            _messenger = messenger;
        }

        private int _reloadDenomination;
        public int ReloadDenomination
        {
            get => _reloadDenomination;
            set
            {
                if (_reloadDenomination == value) return;
                _reloadDenomination = value;
                RaisePropertyChanged(() => ReloadDenomination);
            }
        }


        /// <summary>
        /// Runs before Initialize, which reads ReloadDenomination when it requests gateway
        /// parameters.
        /// </summary>
        public override void Prepare(int reloadDenomination)
        {
            base.Prepare();
            ReloadDenomination = reloadDenomination;
        }

        private string _bankUrl;
        public string BankUrl
        {
            get => _bankUrl;
            set
            {
                // With ordinal comparison, the change notification is skipped only for an exactly
                // equal URL.
                if (string.Equals(_bankUrl, value, StringComparison.Ordinal)) return;
                _bankUrl = value;
                RaisePropertyChanged(() => BankUrl);
            }
        }


        /// <summary>
        /// Holds the form body built by GetParamsPostData for the gateway request.
        /// </summary>
        private string _encoded;
        public string Encoded
        {
            get => _encoded;
            set
            {
                if (string.Equals(_encoded, value, StringComparison.Ordinal)) return;
                _encoded = value;
                RaisePropertyChanged(() => Encoded);
            }
        }


        /// <summary>
        /// Set last in Initialize, after BankUrl and Encoded, so a view watching it sees both
        /// values already present.
        /// </summary>
        private bool _ggeParamsLoaded;
        public bool GGEParamsLoaded
        {
            get => _ggeParamsLoaded;
            set
            {
                if (_ggeParamsLoaded == value) return;
                _ggeParamsLoaded = value;
                RaisePropertyChanged(() => GGEParamsLoaded);
            }
        }


        public override Task Initialize()
        {
            // Called synchronously, so Initialize returns only after the parameters arrive, and
            // any exception escapes before the properties are set.
            var response = _accountService.GetGGEParams(ReloadDenomination);

            BankUrl = response.x_url;
            Encoded = GetParamsPostData(response);
            GGEParamsLoaded = true;

            return base.Initialize();
        }

        private static string GetParamsPostData(Common.MobileApiModels.GetGGE4ParametersResponse gatewayParameters)
        {
            // Joins the fields as name=value pairs separated by ampersands in a fixed order ending
            // with x_fp_timestamp, e.g. x_login=A&x_show_form=B&...&x_fp_timestamp=T. Values are
            // inserted as they are, without URL-encoding.
            return $"x_login=" + gatewayParameters.x_login + "&" +
                    "x_show_form=" + gatewayParameters.x_show_form + "&" +
                    "x_fp_sequence=" + gatewayParameters.x_fp_sequence + "&" +
                    "x_fp_hash=" + gatewayParameters.x_fp_hash + "&" +
                    "x_amount=" + gatewayParameters.x_amount + "&" +
                    "x_currency_code=" + gatewayParameters.x_currency_code + "&" +
                    "x_test_request=" + gatewayParameters.x_test_request.ToString() + "&" +
                    "x_relay_response=" + gatewayParameters.x_relay_response + "&" +
                    "donation_prompt=" + gatewayParameters.donation_prompt + "&" +
                    "button_code=" + gatewayParameters.button_code + "&" +
                    "mmc_operatorid=" + gatewayParameters.mmc_operatorid.ToString() + "&" +
                    "mmc_marketuserid=" + gatewayParameters.mmc_marketuserid.ToString() + "&" +
                    "mmc_transactionid=" + gatewayParameters.mmc_transactionid + "&" +
                    "mmc_requesthost=" + gatewayParameters.mmc_requesthost + "&" +
                    "mmc_save_card_info=" + gatewayParameters.mmc_save_card_info + "&" +
                    "mmc_is_mobile_recharge=" + gatewayParameters.mmc_is_mobile_recharge + "&" + 
                    "x_fp_timestamp=" + gatewayParameters.x_fp_timestamp; 
        }

        /// <summary>
        /// Publishes the transaction result, closes this page and navigates to the home page
        /// </summary>
        public void CloseWithResult(TransactionResultEnum result)
        {
            Log.Trace($"PUBLISH - Message published at {DateTime.Now} - Message - {result}  _ reload amount {ReloadDenomination} ");

            // The message carries the reload amount along with the result, so subscribers get both
            // from one publish.
            _messenger.Publish(new TransactionResultMessage(this) { Transactionresult = result, ReloadAmount = ReloadDenomination });
            // Close and Navigate are not awaited, so both start without waiting for either to
            // finish.
            NavigationService.Close(this);
            NavigationService.Navigate<HomeViewModel>();



        }

    }
}
