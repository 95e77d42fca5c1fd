/*
 * Loads the current offers from the account service into Offers on initialize, through
 * RefreshCommand, and whenever a NeedsActivationChangeMessage arrives. Each load runs LoadData on
 * a background task. LoadData sets IsRefreshing around the call and reports failures with a log
 * entry and an alert rather than rethrowing. A CloseAllMessage closes this view model through the
 * base Close handler.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gallevan.Mobile.Common.MobileApiModels;
using Gallevan.Mobile.Core.Helpers;
using Gallevan.Mobile.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace Gallevan.Mobile.Core.ViewModels
{
	public class OffersViewModel : ViewModelBase
	{
		private IAccountService _accountService;
		private readonly MvxSubscriptionToken _token;
		private readonly MvxSubscriptionToken _activationChangeToken;
		public OffersViewModel(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings, IUserDialogs userDialogs,
			IAccountService accountSvc, IMvxMessenger messenger)
			: base(navigation, mvxLogProvider, settings, userDialogs)
		{
			_accountService = accountSvc;
			var closeTag = "OffersViewModelCloseTag";
			// Subscriptions are tagged so a later instance skips subscribing when one already
			// exists; the tokens are held in fields because the MvvmCross messenger drops a
			// subscription once its token is collected.
			if (!messenger.HasSubscriptionsForTag<CloseAllMessage>(closeTag))
				_token = messenger.SubscribeOnMainThread<CloseAllMessage>(Close, tag: closeTag);
			var needsTag = "OffersViewModelActivationChangeTag";
			if (!messenger.HasSubscriptionsForTag<NeedsActivationChangeMessage>(needsTag))
				_activationChangeToken = messenger.SubscribeOnMainThread<NeedsActivationChangeMessage>(OnActivationChange, tag: needsTag);
		}

		private async void OnActivationChange(NeedsActivationChangeMessage obj)
		{
			await Task.Run(() => {
				LoadData();
			});
		}

		#region Properties

		public string FirstName => UserProfile == null ? string.Empty : UserProfile.FirstName;

		private List<GetDiscountsResponse> _offers;
		public List<GetDiscountsResponse> Offers
		{
			get => _offers;
			set
			{
				// The check is by reference, so a different list instance raises the change even
				// when its items are the same.
				if (object.Equals(_offers, value))
				{
					return;
				}

				_offers = value;
				RaisePropertyChanged(() => Offers);
			}
		}
		#endregion

		public override async Task Initialize()
		{
			await Task.Run(() => {
				LoadData();
			});

			await base.Initialize();
		}

		public void LoadData()
		{
			try
			{
				IsRefreshing = true;
				Offers = _accountService.GetOffers();
			}
			catch (Exception exc)
			{
				Log.ErrorException("Error when retrieving offers", exc);
				UserDialogs.Alert("Error while trying to retrieve offers .", "Points Error", "OK");
			}
			// IsRefreshing is reset after both the success path and the failure path, because this
			// line comes after the catch.
			IsRefreshing = false;
		}

		#region CommandMethods
		public IMvxAsyncCommand MyAccountCommand
		{
			get
			{
				return new MvxAsyncCommand(async () => {
				});
			}
		}

		public IMvxAsyncCommand RefreshCommand
		{
			get
			{
				return new MvxAsyncCommand(async () => {
					await Task.Run(() => {
						LoadData();
					});
				});
			}
		}
		public IMvxAsyncCommand SettingsCommand
		{
			get
			{
				return new MvxAsyncCommand(async () => {
					await NavigationService.Navigate<SettingsViewModel>();
				});

			}
		}
		#endregion
	}
}
