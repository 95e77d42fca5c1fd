/*
 * Hosts the app's root tabbed screen. On construction it subscribes on the main thread to
 * advantage-change messages, which make it re-select its last tab. On first appearance it asks its
 * view model to show the initial tab view models.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using Gallevan.Mobile.Core.ViewModels;

using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Gallevan.Mobile.Core.CustomRenderers;
using Xamarin.Essentials;
using MvvmCross.Plugin.Messenger;
using Gallevan.Mobile.Core.Helpers;

namespace Gallevan.Mobile.Core.Pages
{
    [MvxTabbedPagePresentation(TabbedPosition.Root, WrapInNavigationPage = true, NoHistory = false, Animated = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ExtendedTabbedPage
    {
        public HomePage()
        {
            InitializeComponent();
            // The presentation attribute wraps this page in a navigation page, so its bar is
            // hidden here.
            NavigationPage.SetHasNavigationBar(this, false);
            IMvxMessenger messenger = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>();
            // Each page subscribes with its own token, so a new HomePage gets the change notices
            // even while an earlier page's subscription is still alive.
            _token = messenger.SubscribeOnMainThread<ShowAdvantageChangeMessage>(OnAdvantageChange);
        }

        private void OnAdvantageChange(ShowAdvantageChangeMessage obj)
        {
            // Moving to the first tab before the last one means CurrentPage really changes even
            // when the last tab was already selected.
            CurrentPage = Children.First();
            CurrentPage = Children.Last();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstTime)
            {

                // The flag is cleared only after this await completes.
                await ViewModel.ShowInitialViewModels();

                _firstTime = false;
            }
        }
        new public HomeViewModel ViewModel
        {
            get
            {
                // This is null when the bound view model is not a HomeViewModel.
                return base.ViewModel as HomeViewModel;
            }
        }
        /// <summary>
        /// The field keeps the messenger subscription referenced for as long as the page lives.
        /// </summary>
        private readonly MvxSubscriptionToken _token;
        bool _firstTime = true;
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
        }
    }
}
