/*
 * Builds the settings page, recolors the app's root navigation bar when constructed, and scales
 * the header label's font through a screen-size converter on the first appearance only.
 */
using Gallevan.Mobile.Core.Converters;
using MvvmCross.Forms.Presenters.Attributes;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gallevan.Mobile.Core.Pages
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : MvvmCross.Forms.Views.MvxContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();

            // The cast requires the application's main page to be a NavigationPage, otherwise
            // construction throws InvalidCastException.
            var nav = (NavigationPage)Application.Current.MainPage;
            nav.BarBackgroundColor = Color.FromHex("#F4890F");
            nav.BarTextColor = Color.White;
        }

        bool _fontSized;

        bool FontSized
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
            // The flag stops the header from being rescaled from its already-scaled size each time
            // the page reappears.
            if (!FontSized)
            {
                lblHeader.FontSize = ScreenSizeFontSizeConverter.Convert(lblHeader.FontSize);
                FontSized = true;
            }
        }
    }
}
