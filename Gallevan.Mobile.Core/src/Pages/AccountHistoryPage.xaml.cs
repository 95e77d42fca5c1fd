/*
 * A Xamarin.Forms page that MvvmCross shows inside a navigation page, with a history list under a
 * header label. The constructor colors the bar of the app's main page. Each time the page appears,
 * it clears the list selection. On the first appearance only, it scales the header font to the
 * screen size.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MvvmCross.Forms.Presenters.Attributes;

using Gallevan.Mobile.Core.Converters;

namespace Gallevan.Mobile.Core.Pages
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountHistoryPage : MvvmCross.Forms.Views.MvxContentPage
    {
        #region Local Properties

        #region FontSized

        /// <summary>
        /// Makes the header scaling run once per page instance; otherwise each OnAppearing would
        /// scale the already scaled size again.
        /// </summary>
        private bool _fontSized = false;

        private bool FontSized
        {
            get => _fontSized;
            set
            {
                if (_fontSized == value) { return; }
                _fontSized = value;
                OnPropertyChanged(nameof(FontSized));
            }
        }

        #endregion

        #endregion

        #region Constructor

        public AccountHistoryPage()
        {
            InitializeComponent();

            // -- Navigation Settings Bar -- //
            NavigationPage.SetHasNavigationBar(this, true);
            // The app's MainPage must be a NavigationPage, or this cast throws
            // InvalidCastException.
            var nav = (NavigationPage)Application.Current.MainPage;
            nav.BarBackgroundColor = Color.FromHex("#F4890F");
            nav.BarTextColor = Color.White;
        }

        #endregion

        protected override void OnAppearing()
        {
            // Clearing the selection lets the user tap the same row again after coming back to
            // this page.
            lstHistory.SelectedItem = null;
            base.OnAppearing();
            if (!FontSized)
            {
                lblHeader.FontSize = ScreenSizeFontSizeConverter.Convert(lblHeader.FontSize);
                FontSized = true;
            }
        }
    }
}
