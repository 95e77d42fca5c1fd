/*
 * Code-behind for the My Account screen, which also recolors the app's main navigation bar.
 */
using Gallevan.Mobile.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gallevan.Mobile.Core.Pages
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAccountPage : MvxContentPage<MyAccountViewModel>
    {
        public MyAccountPage()
        {
            InitializeComponent();

            // The cast fails unless MainPage is a NavigationPage; the colors stay on that shared
            // bar for later pages.
            var nav = (NavigationPage)Application.Current.MainPage;
            nav.BarBackgroundColor = Color.FromHex("#F4890F");
            nav.BarTextColor = Color.White;
        }
    }
}
