/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time;
 * MvvmCross shows it without wrapping it in a navigation page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MvvmCross.Forms.Views;
using Gallevan.Mobile.Core.ViewModels;

using Gallevan.Mobile.Core.Services;
using Gallevan.Mobile.Common;
using System.Net.Http.Headers;
using System.Net.Http;
using Gallevan.Mobile.Core.Helpers;
using MvvmCross.Forms.Presenters.Attributes;
using ZXing.Net.Mobile.Forms;
using Gallevan.Mobile.Core.Behaviors;

namespace Gallevan.Mobile.Core.Pages
{
    [MvxContentPagePresentation(WrapInNavigationPage=false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class DesignPage : ContentPage
    {
        public DesignPage ()
		{
			// Builds the controls declared in the XAML, so any code that touches them must run
			// after this call.
			InitializeComponent ();
        }
	}
}
