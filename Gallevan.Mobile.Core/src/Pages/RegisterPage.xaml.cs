/*
 * Sets up the registration page's navigation bar on construction, then on its first appearance on
 * Android rescales the form's fonts and, on narrow screens, tightens the margins. The FontSized
 * flag keeps that rescaling from running again, since OnAppearing runs each time the page is
 * shown.
 */
using System;

using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gallevan.Mobile.Core.Converters;

namespace Gallevan.Mobile.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation]
    public partial class RegisterPage
    {
        public RegisterPage()
        {
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, true);

            // The cast assumes the app's main page is a NavigationPage and throws
            // InvalidCastException otherwise. The colours and title go on that app-wide page, so
            // other pages shown in it keep them.
            NavigationPage navigationPage = (NavigationPage)Application.Current.MainPage;
            navigationPage.BarBackgroundColor = Color.FromHex("#F4890F");
            navigationPage.BarTextColor = Color.White;
            navigationPage.Title = "Create Account";
        }

        private bool fontSized;
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:Gallevan.Mobile.Core.Pages.RegisterPage"/> font sized.
        /// </summary>
        /// <value><c>true</c> if font sized; otherwise, <c>false</c>.</value>
        bool FontSized
        {
            get { return fontSized; }
            set
            {
                // Returning early means PropertyChanged is raised only on a real change.
                if (fontSized == value)
                    return;

                fontSized = value;
                OnPropertyChanged(nameof(FontSized));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Each conversion takes the current size as input, so running this block on a second
            // appearance would scale the sizes again. The flag prevents that.
            if (!FontSized && Device.RuntimePlatform == Device.Android)
            {
                txtfirstname.FontSize = ScreenSizeFontSizeConverter.Convert(txtfirstname.FontSize);
                txtlastname.FontSize = ScreenSizeFontSizeConverter.Convert(txtlastname.FontSize);
                txtemail.FontSize = ScreenSizeFontSizeConverter.Convert(txtemail.FontSize);
                txtphones.FontSize = ScreenSizeFontSizeConverter.Convert(txtphones.FontSize);
                txtpassword.FontSize = ScreenSizeFontSizeConverter.Convert(txtpassword.FontSize);
                txtconfirmpassword.FontSize = ScreenSizeFontSizeConverter.Convert(txtconfirmpassword.FontSize);
                lblinfo.FontSize = ScreenSizeFontSizeConverter.Convert(lblinfo.FontSize);
                lbltitle.FontSize = ScreenSizeFontSizeConverter.Convert(lbltitle.FontSize);
                btnTerms.FontSize = ScreenSizeFontSizeConverter.Convert(btnTerms.FontSize);

                FontSized = true;

                // This check sits inside the Android block, so it runs once, and only on Android.
                // For example, a screen 720 pixels wide gets the tighter layout, while one 1080
                // pixels wide keeps the default margins.
                if (Device.Info.PixelScreenSize.Width < 800)
                {
                    txtfirstname.Margin = new Thickness(10, 0);
                    txtlastname.Margin = new Thickness(10, 0);
                    txtemail.Margin = new Thickness(10, 0);
                    txtphones.Margin = new Thickness(10, 0);
                    txtpassword.Margin = new Thickness(10, 0);
                    txtconfirmpassword.Margin = new Thickness(10, 0);
                    // The Thickness values are left, top, right and bottom, so the form gets a
                    // 10-unit bottom margin and 5 units on each side.
                    grdform.Margin = new Thickness(5, 0, 5, 10);
                    slform.VerticalOptions = LayoutOptions.StartAndExpand;
                    slform.Margin = new Thickness(0);
                }
            }
        }
    }
}
