/*
 * Code-behind for the offers screen, shown as one tab of the tabbed page without its own
 * navigation page and with NoHistory set.
 */
using Gallevan.Mobile.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace Gallevan.Mobile.Core.Pages
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false, NoHistory = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OffersPage : MvxContentPage<OffersViewModel>
    {
        public OffersPage()
        {
            InitializeComponent();
        }
    }
}
