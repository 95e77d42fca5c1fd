/*
 * Shows one account history entry received through navigation and reloads it from the account
 * service. Prepare stores the passed entry. Initialize then fetches a fresh copy by its
 * transaction ID on a worker thread and replaces Details with it. Each change to Details re-raises
 * the three transaction-type flags and the title, so the view updates which section it shows. The
 * refresh command repeats the same reload.
 */
using Acr.UserDialogs;
using Gallevan.Mobile.Common.MobileApiModels;
using Gallevan.Mobile.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using System;
using System.Threading.Tasks;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class AccountHistoryDetailsViewModel : ViewModelBase<GetHistoryResponse>
    {

        private IAccountService _accountService;

        public AccountHistoryDetailsViewModel(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings, IUserDialogs userDialogs, IAccountService accountSvc) 
               : base(navigation, mvxLogProvider, settings, userDialogs)
        {
            _accountService = accountSvc;
        }

        public override void Prepare()
        {
            base.Prepare();
        }

        /// <summary>
        /// Runs before Initialize, and LoadData depends on this entry because it reads its
        /// transactionID.
        /// </summary>
        public override void Prepare(GetHistoryResponse lineItem)
        {
            Details = lineItem;
        }

        private GetHistoryResponse _details;
        public GetHistoryResponse Details
        {
            get => _details;
            private set
            {
                if (_details == value) return;
                _details = value;
                // The flags and title are computed from Details, so their bindings update only
                // when they are notified here.
                RaisePropertyChanged(() => ShowPurchase);
                RaisePropertyChanged(() => ShowRecharge);
                RaisePropertyChanged(() => ShowAdjustment);
                RaisePropertyChanged(() => HistoryTitle);
                RaisePropertyChanged(() => Details);
            }
        }

        public bool ShowPurchase
        {
            get
            {
                if (Details == null)
                    return false;

                // Lowercasing makes the match case-insensitive, so 'Consume' and 'CONSUME' both
                // show the purchase section.
                return (Details.transactionType.ToLower() == "consume");
            }
        }


        public bool ShowRecharge
        {
            get
            {
                if (Details == null)
                    return false;

                return (Details.transactionType.ToLower() == "recharge");
            }
        }

        public bool ShowAdjustment
        {
            get
            {
                if (Details == null)
                    return false;

                return (Details.transactionType.ToLower() == "adjustment");
            }
        }

        public string HistoryTitle
        {
            get
            {
                if (Details == null)
                    return "History Details";

                string titleType = string.Empty;
                if (Details.transactionType.ToLower() == "consume")
                    titleType = "Purchase";
                else
                    titleType = Details.transactionType;

                // The minus sign is stripped so the amount displays as positive. For example, type
                // 'consume' with amount '-12.50' gives 'PURCHASE: $12.50'.
                var titleValue = string.Format("${0}", Details.transactionAmount.Replace("-",""));
                return $"{titleType.ToUpper()}: {titleValue}";
            }
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // LoadData is synchronous, so it runs on a worker thread to keep the UI thread free.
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
                // The fetched entry replaces the passed one. Any exception is logged and shown as
                // a toast, and IsRefreshing is still cleared below.
                Details = _accountService.GetAccountHistoryDetail(Details.transactionID);
                RaisePropertyChanged(() => HistoryTitle);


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



    }
}
