/*
 * Supplies the checkout page address for the view and reports the checkout outcome. Initialize
 * builds MmcUrl from a fixed base address and the page name and sets VisaCheckoutLoaded, both
 * raising change notifications for bindings. CloseWithResult publishes a VisaCheckoutResultMessage
 * with the result and call ID on the messenger, then closes this view model, so subscribers
 * receive the outcome before the screen goes away.
 */
using System;
using Acr.UserDialogs;
using Gallevan.Mobile.Common;
using Gallevan.Mobile.Core.Helpers;
using Gallevan.Mobile.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class VisaCheckoutViewModel : ViewModelBase<int>
    {
        /// <summary>
        /// Outcome values carried back to subscribers in VisaCheckoutResultMessage.
        /// </summary>
        public enum VisaCheckoutResultEnum
        {
            VISA_CHECKOUT_SUCCEEDED,
            VISA_CHECKOUT_FAILED,
            VISA_CHECKOUT_CANCELLED
        }

        IAccountService _accountService;
        IMvxMessenger _messenger;
        /// <summary>
        /// Relative page name resolved against the base address in Initialize.
        /// </summary>
        const string VISA_CHECKOUT_PAGE = "VisaCheckoutMobile";
        private string mmcUrl;
        private bool visaCheckoutLoaded;

        public VisaCheckoutViewModel(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings, IUserDialogs userDialogs,
            IAccountService accountSvc, IMvxMessenger messenger) : base(navigation, mvxLogProvider, settings, userDialogs)
        {
            this._accountService = accountSvc;
            this._messenger = messenger;
        }

        public string MmcUrl
        {
            get => mmcUrl;
            set
            {
                if (string.Equals(mmcUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                mmcUrl = value;
                RaisePropertyChanged(() => MmcUrl);
            }
        }

        public bool VisaCheckoutLoaded
        {
            get => visaCheckoutLoaded;
            set
            {
                if (visaCheckoutLoaded == value)
                {
                    return;
                }

                visaCheckoutLoaded = value;
                RaisePropertyChanged(() => VisaCheckoutLoaded);
            }
        }

        #region Methods
        public override async System.Threading.Tasks.Task Initialize()
        {
            Uri baseUri = new Uri("https://checkout.example");
            // The page name is relative, so Uri resolution places it under the base address's root
            // path.
            MmcUrl = (new Uri(baseUri, VISA_CHECKOUT_PAGE)).ToString();
            VisaCheckoutLoaded = true;
            await base.Initialize();
        }


        public void CloseWithResult(VisaCheckoutResultEnum result, string callId)
        {
            Log.Trace("PUBLISH - Message published at {0} - Message - {1}", DateTime.Now, result);
            // Published before Close so the outcome is sent even as the view closes; the Close
            // task is not awaited.
            _messenger.Publish(new VisaCheckoutResultMessage(this) { VisaCheckoutResult = result, CallId = callId });
            NavigationService.Close(this);
        }
        #endregion

    }

}
