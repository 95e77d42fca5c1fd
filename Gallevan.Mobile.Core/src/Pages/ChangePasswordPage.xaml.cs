/*
 * Shows the change-password page inside a navigation page. The constructor turns on the back
 * button and colors the app's main navigation bar. On the first appearance it scales the header
 * label's font once.
 */
using Gallevan.Mobile.Core.Converters;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gallevan.Mobile.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class ChangePasswordPage : MvxContentPage
    {
        public ChangePasswordPage()
        {
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, true);

            // Assumes the app's MainPage is a NavigationPage; any other root page makes this cast
            // throw.
            var mainPage = (NavigationPage)Application.Current.MainPage;

            mainPage.BarBackgroundColor = Color.FromHex("#F4890F");
            mainPage.BarTextColor = Color.White;
        }

        #region Properties
        private bool fontSized;

        private bool FontSized
        {
            get
            {
                return fontSized;
            }

            set
            {
                if (fontSized == value)
                    return;

                fontSized = value;

                OnPropertyChanged(nameof(FontSized));
            }
        }
        #endregion

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing runs again each time the page reappears, so this flag stops the header
            // font from being scaled more than once.
            if (!FontSized)
            {
                lblHeader.FontSize = ScreenSizeFontSizeConverter.Convert(lblHeader.FontSize);
                FontSized = true;
            }
        }
    }
}
