/*
 * Lists the user's account history and opens the detail screen for a chosen entry. Initialize and
 * the refresh command both load the list through the account service on a worker thread. Setting
 * SelectedHistoryResponse to a non-null entry immediately executes the navigation command. That
 * command hands the entry to the detail view model.
 */
using Acr.UserDialogs;
using Gallevan.Mobile.Common.MobileApiModels;
using Gallevan.Mobile.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class AccountHistoryViewModel : ViewModelBase
    {

        private IAccountService _accountService;
        public AccountHistoryViewModel(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings, IUserDialogs userDialogs, IAccountService accountSvc) 
               : base(navigation, mvxLogProvider, settings, userDialogs)
        {
            _accountService = accountSvc;
        }


        private List<GetHistoryResponse> _history;
        public List<GetHistoryResponse> History
        {
            get => _history;
            set
            {
                if (_history == value) return;
                _history = value;
                RaisePropertyChanged(() => History);
            }
        }

        private GetHistoryResponse selectedHistoryResponse;
        public GetHistoryResponse SelectedHistoryResponse
        {
            get => selectedHistoryResponse;
            set
            {
                // Because of this equality check, picking the same entry again does not navigate
                // again unless the selection changed in between.
                if (selectedHistoryResponse == value) return;
                selectedHistoryResponse = value;
                RaisePropertyChanged(() => SelectedHistoryResponse);
                if (value != null)
                {
                    GoToHistoryDetailsCommand.Execute(value);
                }
            }
        }

        public override async Task Initialize()
        {

            await base.Initialize();
            await Task.Run(() =>
            {
                LoadData();
            });

        }

        private void LoadData()
        {
            try
            {
                IsRefreshing = true;
                // The whole list is replaced, which raises a single change for History. Failures
                // are logged and toasted, and IsRefreshing is cleared either way.
                History = _accountService.GetAccountHistory();


            }
            catch (Exception ex)
            {
                Log.ErrorException("Error when retrieving offers", ex);
                UserDialogs.Toast("Error while trying to retreive offers.");

            }
            IsRefreshing = false;
        }

        public override void ViewAppearing()
        {

            base.ViewAppearing();
        }

        public IMvxAsyncCommand RefreshCommand =>
            new MvxAsyncCommand(async () =>
            {
                await Task.Run(() =>
                {
                    LoadData();
                });
            });


        /// <summary>
        /// Reads SelectedHistoryResponse, which the setter assigns before it executes this command.
        /// </summary>
        public IMvxAsyncCommand GoToHistoryDetailsCommand => new MvxAsyncCommand(async () =>
        {

            await NavigationService.Navigate<AccountHistoryDetailsViewModel, GetHistoryResponse>(SelectedHistoryResponse);


        }, () => true, true);

    }
}
