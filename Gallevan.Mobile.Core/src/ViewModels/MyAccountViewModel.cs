/*
 * Serves the account screen: its commands navigate to personal-info editing, password change and
 * PIN change view models. One command opens the terms of service page through Device.OpenUri.
 * FirstName reads from the shared UserProfile and falls back to an empty string when no profile is
 * set.
 */
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using Gallevan.Mobile.Core.Helpers;
using Gallevan.Mobile.Core.Services;
using System;
using Acr.UserDialogs;
using System.Threading.Tasks;
using Gallevan.Mobile.Common.MobileApiModels;
using Xamarin.Forms;
using Gallevan.Mobile.Common;
using Gallevan.Mobile.Core.Resources;

namespace Gallevan.Mobile.Core.ViewModels
{
	public class MyAccountViewModel : ViewModelBase
	{
		private IAccountService _accountService;

		public MyAccountViewModel(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings, IUserDialogs userDialogs, 
			IAccountService accountSvc)
			: base(navigation, mvxLogProvider, settings, userDialogs)
		{
			_accountService = accountSvc;
		}


		public string FirstName => UserProfile == null ? string.Empty : UserProfile.FirstName;

		public override async Task Initialize()
		{
			await base.Initialize();
		}

		public override void ViewAppearing()
		{
			base.ViewAppearing();
		}

		#region Commands

		/// <summary>
		/// Each of these getters builds a new command object on every read.
		/// </summary>
		public IMvxAsyncCommand EditPersonalInfoCommand
		{
			get
			{
				return new MvxAsyncCommand(async () => {
					try
					{
						await NavigationService.Navigate<EditPersonalInfoViewModel>();
					}
					catch (Exception)
					{
						// throw; rethrows the same exception with its stack trace, so the command
						// sees the failure exactly as if there were no catch.
						throw;
					}
				});
			}
		}

		public IMvxAsyncCommand ResetPasswordCommand
		{
			get
			{
				return new MvxAsyncCommand(async () => {
					await NavigationService.Navigate<ChangePasswordViewModel>();
				});
			}
		}

		public IMvxAsyncCommand TermsOfServiceCommand
		{
			get
			{
				return new MvxAsyncCommand(async () =>
				{
					// Unlike the other commands, this one does not use NavigationService; the
					// address is handed to the platform through Device.OpenUri.
					Device.OpenUri(new Uri("https://retail-vendor.example/consumer-policy"));
				});
			}
		}

		public IMvxAsyncCommand ResetPinCommand
		{
			get
			{
				return new MvxAsyncCommand(async () => {
					await NavigationService.Navigate<ChangePinViewModel>();
				});
			}
		}
		#endregion
	}
}
