/*
 * Code-behind for an MvvmCross content page whose compiled XAML layout is shown without a
 * navigation bar.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Gallevan.Mobile.Core.Pages
{
    [MvxContentPagePresentation]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPage : MvxContentPage
    {
        public StartPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the bar is hidden whenever a NavigationPage hosts
            // this page.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
