using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace Gallevan.Mobile.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class ChangePinPage : MvxContentPage
    {
        /// <summary>
        /// Layout and the four-box old, new and confirm PIN entries come from ChangePinPage.xaml;
        /// only DONE is bound.
        /// </summary>
        public ChangePinPage()
        {
            // Must run first: it builds the XAML tree, so named boxes like Pin1 are null before
            // it.
            InitializeComponent();
        }
    }
}
