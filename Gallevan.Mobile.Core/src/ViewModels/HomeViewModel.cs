/*
 * Hosts the main tab set: ShowInitialViewModels starts navigation to four tab view models, keeps
 * each navigation task in a list, and then awaits them all together. CheckForPointsViewModel adds
 * or drops the points tab. It runs once after the four tabs are started and again whenever a
 * LoyaltyChangeMessage arrives on the main thread. The list length tells it whether the points tab
 * is present.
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
using MvvmCross.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gallevan.Mobile.Core.ViewModels
{
	public class HomeViewModel : ViewModelBase
	{
		private readonly MvxSubscriptionToken _token;
		private readonly IMvxMessenger _messenger;

		public HomeViewModel(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings, IUserDialogs userDialogs, IMvxMessenger messenger) 
			: base(navigation, mvxLogProvider, settings, userDialogs)
		{
			tasks = new List<Task>();
			_messenger = messenger;
			var pointsUpdateTag = "HomeViewModelLoyaltyChangeTag";
			// The tag check skips subscribing when a handler for this tag already exists, so a
			// second HomeViewModel does not add another one.
			if (!messenger.HasSubscriptionsForTag<LoyaltyChangeMessage>(pointsUpdateTag))
				_token = _messenger.SubscribeOnMainThread<LoyaltyChangeMessage>(OnLoyaltyEnabledChange, tag: pointsUpdateTag);

		}
		public override Task Initialize()
		{
			return base.Initialize();
		}

		private async void OnLoyaltyEnabledChange(LoyaltyChangeMessage obj)
		{
			await CheckForPointsViewModel();
		}

		private async Task CheckForPointsViewModel() {
			// IsPointsTabRendering keeps a second check from starting while one is changing the
			// list, and an empty list means the tabs have not been set up yet.
			if (Settings.IsPointsTabRendering)
				return;
			if (tasks.Count > 0) {
				Settings.IsPointsTabRendering = true;
				// With the four base tabs and loyalty on, Points is appended at index 4, giving
				// five; with five and loyalty off, index 4 is removed and ClosePointMessage is
				// published. Any other count changes nothing.
				if (tasks.Count == 4 && Settings.IsLoyaltyEnabled)
				{
					tasks.Insert(4, NavigationService.Navigate<PointsViewModel>());
					await RaiseAllPropertiesChanged();
				}
				else if (tasks.Count == 5 && !Settings.IsLoyaltyEnabled)
				{
					tasks.RemoveAt(4);
					_messenger.Publish(new ClosePointMessage(this));
				}
				Settings.IsPointsTabRendering = false;
			}
		}
		private List<Task> _tasks;
		private List<Task> tasks {
			get
			{
				return _tasks;
			}
			set
			{
				if (object.Equals(_tasks, value))
				{
					return;
				}
				_tasks = value;
				RaisePropertyChanged(() => tasks);
			}
		}

		public async Task ShowInitialViewModels()
		{
			tasks.Add(NavigationService.Navigate<AccountViewModel>());
			tasks.Add(NavigationService.Navigate<PayViewModel>());
			tasks.Add(NavigationService.Navigate<OffersViewModel>());
			tasks.Add(NavigationService.Navigate<ReloadViewModel>());
			await CheckForPointsViewModel();
			await Task.WhenAll(tasks);
		}
	}
}
