/*
 * Shows the login screen without a navigation bar and, on Android only, adjusts four controls'
 * font sizes through ScreenSizeFontSizeConverter the first time the page appears. The FontSized
 * flag records that the adjustment has been done, so later OnAppearing calls leave the sizes
 * alone.
 */
using Gallevan.Mobile.Core.Converters;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gallevan.Mobile.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(NoHistory = true)]
    public partial class LoginPage : MvxContentPage
    {
        public LoginPage()
        {
            this.InitializeComponent();
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        bool fontSized = false;
        bool FontSized
        {
            get => fontSized;
            set
            {
                // Setting the same value returns early, so no property-change notification fires.
                if (fontSized == value) return;
                fontSized = value;
                OnPropertyChanged(nameof(FontSized));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if(Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
            {
                  // Each Convert call takes the control's current FontSize, so without this guard
                  // a later appearance would feed already converted sizes back into the converter.
                  if (!FontSized)
                  {
                    btnForgot.FontSize = ScreenSizeFontSizeConverter.Convert(btnForgot.FontSize);
                    btnSendEmail.FontSize = ScreenSizeFontSizeConverter.Convert(btnSendEmail.FontSize);
                    entPassword.FontSize = ScreenSizeFontSizeConverter.Convert(entPassword.FontSize);
                    entUsername.FontSize = ScreenSizeFontSizeConverter.Convert(entUsername.FontSize);
                    FontSized = true;
                  }
            }
        }
    }
}
