/*
 * Confirmation page for a reward redemption, bound to its view model through MvvmCross and shown
 * wrapped in a navigation page. The constructor recolours the navigation bar of the application's
 * main page. OnAppearing passes the font sizes of five labels through ScreenSizeFontSizeConverter,
 * but only on the first appearance, guarded by a flag.
 */
using Gallevan.Mobile.Core.Converters;
using Gallevan.Mobile.Core.ViewModels;
using MvvmCross.Forms.Views;
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gallevan.Mobile.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvvmCross.Forms.Presenters.Attributes.MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class ConfirmRewardRedemptionPage : MvxContentPage<ConfirmRewardRedemptionViewModel>
    {
        /// <summary>
        /// Starts false and is only ever set to true, so font conversion happens at most once per
        /// page instance.
        /// </summary>
        bool _isFontSizeConvert = false;

        public ConfirmRewardRedemptionPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
            // Styles the bar of the application's main page rather than this page.
            var navBar = Xamarin.Forms.Application.Current.MainPage as NavigationPage;
            navBar.BarBackgroundColor = Xamarin.Forms.Color.FromHex("#301A41");
            navBar.BarTextColor = Xamarin.Forms.Color.White;
        }

        bool FontSized
        {
            get => _isFontSizeConvert;
            set
            {
                if (_isFontSizeConvert == value)
                    return;
                _isFontSizeConvert = value;
                OnPropertyChanged(nameof(FontSized));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Without this check, each reappearance would feed already converted sizes back into
            // the converter.
            if (!FontSized)
            {
                this.lbllevel.FontSize = ScreenSizeFontSizeConverter.Convert(this.lbllevel.FontSize);
                this.lbllevelpoints.FontSize = ScreenSizeFontSizeConverter.Convert(this.lbllevelpoints.FontSize);
                this.lblpoints.FontSize = ScreenSizeFontSizeConverter.Convert(this.lblpoints.FontSize);
                this.lbltitle.FontSize = ScreenSizeFontSizeConverter.Convert(this.lbltitle.FontSize);
                this.lbltitleadvantage.FontSize = ScreenSizeFontSizeConverter.Convert(this.lbltitleadvantage.FontSize);
                FontSized = true;
            }
        }
    }
}
