/*
 * Code-behind for a MvvmCross Forms content page that is kept out of navigation history, builds
 * its compiled XAML layout and hides the navigation bar.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gallevan.Mobile.Core.Pages
{
    [MvxContentPagePresentation(NoHistory = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : MvxContentPage
    {
        public ForgotPasswordPage()
        {
            InitializeComponent();
            // Sets an attached property on this page, so the bar stays hidden only while a
            // NavigationPage hosts it.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
