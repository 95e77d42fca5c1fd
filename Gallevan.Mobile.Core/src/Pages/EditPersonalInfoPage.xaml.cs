/*
 * Code-behind for the edit personal info screen: MvvmCross shows it inside a navigation page, and
 * the back button is turned on explicitly.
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
    public partial class EditPersonalInfoPage : MvxContentPage<EditPersonalInfoViewModel>
    {
        public EditPersonalInfoPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
        }
    }
}
