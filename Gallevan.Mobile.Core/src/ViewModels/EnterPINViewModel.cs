/*
 * Backs a screen that takes a four-character PIN and also handles a forgot-password email request.
 * Each PIN edit raises a change notification, and once the text is four characters long it starts
 * navigation to the login view model without checking the PIN. The email command validates this
 * instance before sending anything. After a send it shows a toast and returns to login. The cancel
 * command goes straight back to login.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using Gallevan.Mobile.Core.Helpers;
using Gallevan.Mobile.Core.Resources;
using Gallevan.Mobile.Core.Services;
using MvvmCross.Plugin.Messenger;
using Gallevan.Mobile.Common.MobileApiModels;
using Gallevan.Mobile.Common;

namespace Gallevan.Mobile.Core.ViewModels
{
	public class EnterPINViewModel : ViewModelBase
	{
		private readonly IAuthenticationService _authenticationService;
		string _pin;
		public EnterPINViewModel(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings, IUserDialogs userDialogs, IAuthenticationService authService)
			: base(navigation, mvxLogProvider, settings, userDialogs)
		{
			_authenticationService = authService;
		}

		public string PIN
		{
			get => _pin;
			set
			{
				if (string.Equals(_pin, value, StringComparison.Ordinal))
				{
					return;
				}

				_pin = value;
				RaisePropertyChanged(() => PIN);
				// Only an exact length of four sends: going from "123" to "1234" navigates,
				// "12345" does not, and setting "1234" again returns early at the equality check,
				// so it does not send twice.
				if (value.Length == 4)
				{
					SendPin();
				}
			}
		}

		async void SendPin()
		{
			await Task.Run(() => {
				{
					NavigationService.Navigate<LoginViewModel>();
				}
			});
		}

		public override async Task Initialize()
		{
			await base.Initialize();
		}

		#region CommandMethods
		public IMvxAsyncCommand EmailMeCommand
		{
			get
			{
				return new MvxAsyncCommand(async () =>
				{
					var errors = new List<string>();
					// Validate fills errors on failure, and each message goes on its own line of a
					// single alert titled Errors; in that case nothing is sent.
					if (!Validate(this, out errors))
					{
						var str = new StringBuilder();
						foreach (var err in errors)
						{
							str.AppendLine(err);
						}

						UserDialogs.Alert(str.ToString(), "Errors");
					}
					else
					{
						try
						{
							// Exceptions thrown inside the Task.Run delegate come back at this
							// await, so the catch below clears the busy state and shows the alert.
							await Task.Run(async () =>
							{
								SetBusy(true, "Emailing");
								_authenticationService.ForgotPassword(Email);
								UserDialogs.Toast("Email Sent", TimeSpan.FromSeconds(3));
								SetBusy(false, "Emailing");
								await NavigationService.Navigate<LoginViewModel>();
							});
						}
						catch (Exception exc)
						{
							SetBusy(false, "Emailing");
							Log.ErrorException("Error when Logging in", exc);
							UserDialogs.Alert("Please check your sign-in information and try again.", "Log-in Error", "OK");
						}
					}
				}, () => true);
			}
		}

		public IMvxAsyncCommand CancelCommand
		{
			get
			{
				return new MvxAsyncCommand(async () => {
					await NavigationService.Navigate<LoginViewModel>();
				});
			}
		}
		#endregion

		#region Properties

		private string _email;

		[Required(ErrorMessage = "Email is required")]
		[RegularExpression("^([a-zA-Z0-9_\\-\\.\\+]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([a-zA-Z0-9\\-]+\\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\\]?)$", ErrorMessage = "Invalid Email address")]
		public string Email
		{
			get => _email;
			set
			{
				if (string.Equals(_email, value, StringComparison.Ordinal))
				{
					return;
				}

				_email = value;
				RaisePropertyChanged(() => Email);
			}
		}
		#endregion
	}
}
