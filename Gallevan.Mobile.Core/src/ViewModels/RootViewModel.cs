/*
 * Root view model that, on each appearance of its view, navigates first to the master view model
 * and then to the main view model.
 */
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class RootViewModel : MvxViewModel
    {
        private readonly IMvxNavigationService navigationService;

        public RootViewModel(IMvxNavigationService navigationService)
        {
            this.navigationService = navigationService;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            // The navigations run in a task that is not awaited, so ViewAppearing returns at once;
            // the main view model is requested only after the master navigation has completed.
            MvxNotifyTask.Create(async () =>
            {
                await navigationService.Navigate<MasterViewModel>();
                await navigationService.Navigate<MainViewModel>();
            });
        }
    }
}
