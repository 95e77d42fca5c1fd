/*
 * Code-behind for a tab page bound to MenuViewModel, shown as a tab with no navigation wrapper and
 * no history; it only loads its XAML layout.
 */
namespace Gallevan.Mobile.Core.Pages
{
    using CustomRenderers;
    using MvvmCross.Forms.Presenters.Attributes;

    using ViewModels;
    using Xamarin.Forms;

    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false, NoHistory = true)]
    public partial class MenuPage : MvvmCross.Forms.Views.MvxContentPage<MenuViewModel>
    {
        /// <summary>
        /// Read-only pass-through to the inherited ViewModel property.
        /// </summary>
        public MenuViewModel Viewmodel => ViewModel;

        public MenuPage()
        {
            InitializeComponent();
        }
    }
        
}
