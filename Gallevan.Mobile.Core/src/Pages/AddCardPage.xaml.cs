/*
 * Hosts a web-based card entry flow in a page, colours the shared navigation bar when the page is
 * built, and watches the web view's navigations to close the view model with a success or cancel
 * result. The title label's font is scaled only on the first appearance, because a flag stops
 * later appearances from scaling it again.
 */
using Gallevan.Mobile.Core.ViewModels;

using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using System;
using Gallevan.Mobile.Core.Converters;

using Xamarin.Essentials;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gallevan.Mobile.Core.Pages
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddCardPage : MvxContentPage
    {
        public AddCardViewModel ACViewModel => ViewModel as AddCardViewModel;
        public AddCardPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, true);

            // The cast throws if the app's main page is not a NavigationPage, and the bar colours
            // set here change that shared page, not just this one.
            var navPage = (NavigationPage)Application.Current.MainPage;
            navPage.BarBackgroundColor = Color.FromHex("#81BE56");
            navPage.BarTextColor = Color.White;

        }

        private void GallevanWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // The checks run in order and the first match wins, and a URL that matches none of
            // them lets the navigation go ahead.
            if (e.Url.Contains("final_receipt"))
            {
                ACViewModel.CloseWithResult(TransactionResultEnum.TRANSACTION_SUCCEEDED);
            }
            else if (Device.RuntimePlatform == Device.Android && e.Url.ToLower().Contains("login.aspx") && e.Url.ToLower().Contains("returnurl"))
            {
                ACViewModel.CloseWithResult(TransactionResultEnum.TRANSACTION_SUCCEEDED);
            }
            else if (e.Url.Contains("/Account/Login"))
            {
                ACViewModel.CloseWithResult(TransactionResultEnum.TRANSACTION_CANCELLED);
            }

        }

        bool _fontSized;
        private bool FontSized
        {
            get => _fontSized;
            set
            {
                if (_fontSized == value)
                    return;
                _fontSized = value;
                OnPropertyChanged(nameof(FontSized));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!FontSized)
            {
                lblTitle.FontSize = ScreenSizeFontSizeConverter.Convert(lblTitle.FontSize);
                FontSized = true;
            }
        }
    }
}
