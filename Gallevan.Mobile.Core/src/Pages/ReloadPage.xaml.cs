/*
 * Tab page for reload settings: toggling the reload-type switch shows or collapses the auto-reload
 * settings frame, and toggling the auto-reload switch broadcasts its new value through
 * MessagingCenter.
 */
using Gallevan.Mobile.Core.ViewModels;
using MvvmCross.Forms.Views;
using MvvmCross.Forms.Presenters.Attributes;
using Gallevan.Mobile.Common;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gallevan.Mobile.Core.Pages
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false, NoHistory = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReloadPage : MvxContentPage<ReloadViewModel>
    {
        /// <summary>
        /// Holds the most recently constructed page so the static visibility method can reach its
        /// controls; each new page replaces it.
        /// </summary>
        private static ReloadPage instance;

        public ReloadPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the named controls already exist when the static
            // method reads them.
            instance = this;
        }

        private void AutoReloadConfigStatus_OnToggled(object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            // ReloadViewModel turns auto-reload off on the server when this sends false.
            MessagingCenter.Send(this, "AutoReloadConfigToggled", e.Value);
        }

        private void GetReloadTypeSwitch_OnToggled(object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            SetAutoReloadStackVisibility();
        }

        public static void SetAutoReloadStackVisibility()
        {
            // Calls made before any page exists, or before the switch is set, change nothing.
            if (instance == null || instance.GetReloadTypeSwitch == null)
            {
                return;
            }

            bool isAutoReloadTypeEnabled = instance.GetReloadTypeSwitch.IsToggled;
            instance.AutoReloadSettingsFrame.IsVisible = isAutoReloadTypeEnabled;
            // For example, switch on gives height 25; switch off gives 0 and hides the frame.
            instance.AutoReloadSettingsFrame.HeightRequest = isAutoReloadTypeEnabled ? 25 : 0;
        }
    }
}
