/*
 * Hosts the wallet's checkout web page and turns each address it navigates to into a result passed
 * to VisaCheckoutViewModel.CloseWithResult.
 */
using System;
using Gallevan.Mobile.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gallevan.Mobile.Core.Pages
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VisaCheckoutPage : MvxContentPage<VisaCheckoutViewModel>
    {
        /// <summary>
        /// This is matched against the lowercased address, so the parameter is found in any casing.
        /// </summary>
        private const string CALL_ID = "callid=";

        public VisaCheckoutPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
        }

        /// <summary>
        /// The checkout page ends on an address that carries the wallet's callId when the payment
        /// is authorized, or on one that names an error or a cancel.
        /// </summary>
        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            var url = e.Url.ToLower();
            var callIdStart = url.IndexOf(CALL_ID, StringComparison.Ordinal);
            // The callId test runs first, so an address with a callId that also says cancel or
            // error still counts as success. An address that matches none of the three is left to
            // load.
            if (callIdStart >= 0)
            {
                // The value is cut from the original e.Url so its case is kept. For
                // "…?callId=Ab12&x=1", the offset plus 7 lands on "Ab12&x=1", and Split('&')[0]
                // gives "Ab12".
                var callId = e.Url.Substring(callIdStart + CALL_ID.Length).Split('&')[0];
                ViewModel.CloseWithResult(VisaCheckoutViewModel.VisaCheckoutResultEnum.VISA_CHECKOUT_SUCCEEDED, callId);
            }
            else if (url.Contains("cancel"))
            {
                ViewModel.CloseWithResult(VisaCheckoutViewModel.VisaCheckoutResultEnum.VISA_CHECKOUT_CANCELLED, null);
            }
            else if (url.Contains("error") || url.Contains("fail"))
            {
                ViewModel.CloseWithResult(VisaCheckoutViewModel.VisaCheckoutResultEnum.VISA_CHECKOUT_FAILED, null);
            }
        }
    }
}
