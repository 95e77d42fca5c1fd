/*
 * A page that MvvmCross shows in the detail area of a master-detail layout, built from its XAML.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gallevan.Mobile.Core.Pages
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail)]
    public partial class MainPage : MvxContentPage
    {
        public MainPage()
        {
            // Builds the controls declared in the paired XAML; must run before any of them are
            // used.
            InitializeComponent();
        }
   }
}
