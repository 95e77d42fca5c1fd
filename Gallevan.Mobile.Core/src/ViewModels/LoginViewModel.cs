/*
 * Drives the sign-in screen: it prefills the email from the last stored user name, signs in, and
 * offers routes to password reset, registration and a resend of the verification email. A
 * successful login copies the response into the profile, balance, points and several app settings.
 * It then starts the inactivity timer and moves to the home view model. The resend path goes
 * through a yes/no dialog whose answer arrives in OnConfirm.
 */
using System; 
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;

using MvvmCross.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;

using Gallevan.Mobile.Core.Services;

using Gallevan.Mobile.Common;
using Acr.UserDialogs;
using MvvmCross;
using Gallevan.Mobile.Core.Helpers;
using MvvmCross.ViewModels;
using System.Text;
using Gallevan.Mobile.Core.Resources;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Gallevan.Mobile.Common.MobileApiModels;

namespace Gallevan.Mobile.Core.ViewModels
{
	public class LoginViewModel : ViewModelBase
	{
		private readonly IAuthenticationService _authenticationService;
		public LoginViewModel(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings, 
			IUserDialogs userDialogs, IAuthenticationService authService) 
			: base(navigation, mvxLogProvider, settings, userDialogs)
		{
			_authenticationService = authService;
		}
		public override async Task Initialize()
		{
			await base.Initialize();
			Settings.UsePin = true;
			if (!string.IsNullOrEmpty(Settings.UserNameStored))
			{
				Email = Settings.UserNameStored;
			}
		}

		#region CommandMethods
		public IMvxAsyncCommand LoginCommand
		{
			get
			{
				return new MvxAsyncCommand(async () =>
				{
					// An empty email or password stops here with an alert, before any busy
					// indicator or service call.
					if (string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(Password))
					{
						UserDialogs.Alert("Please enter your credentials.", "Log-in Error", "OK");
					}
					else
					{
						try {
							SetBusy(true, "Signing in");
							// Login is called synchronously inside Task.Run, and any exception it
							// throws comes back through this await into the catch blocks below.
							await Task.Run(async () => {
								var response = _authenticationService.Login(Email, Password);
                                // A null response means the sign-in was not accepted; the busy
                                // indicator is cleared here because no catch block runs in this
                                // case.
                                if (response == null)
								{
									SetBusy(false, "Signing in");
									UserDialogs.Alert("Please check your sign-in information and try again.", "Log-in Error", "OK");
								}
								else
								{
									UserProfile = new MobileUserProfile(response);
									UserBalance = response.userBalance;
									UserPoints = response.userPoints;

									SetBalanceError(response.IsErroredResponse);

									// The stored user name is what Initialize uses to prefill
									// Email on the next visit.
									Settings.UserNameStored = Email;
									Settings.IsBalanceLoaded = true;
									Settings.IsLoyaltyEnabled = response.isLoyaltyEnabled;
									Settings.NeedsActivation = response.NeedsActivation;
									Settings.RefreshSeconds = response.BalanceTimerRefresh;
									// Navigation and clearing the busy state happen only when a
									// profile was built, and the busy indicator is cleared only
									// after the home navigation finishes.
									if (UserProfile != null)
									{
										StartInactivityTimer();
										await NavigationService.Navigate<HomeViewModel>();
										SetBusy(false, "Signing in");
									}
								}
							});
						}
						catch (ArgumentException exc)
						{
							// The specific exception types must come before Exception, since C#
							// rejects a catch already covered by an earlier general one; only the
							// ArgumentException path shows the exception message to the user.
							SetBusy(false, "Signing in");
							Log.ErrorException("Error when Logging in: username - " + Email, exc);
							UserDialogs.Alert("Your account has no active market card scancodes, please contact support.  " + exc.Message, "Log-in Error", "OK");
						}
						catch (UnauthorizedAccessException exc)
						{
							SetBusy(false, "Signing in");
							Log.ErrorException("Error when Logging in: username - " + Email, exc);
							UserDialogs.Alert("Unable to sign in.  Please check your username/password, and ensure you have verified your email address.", "Log-in Error", "OK");
						}
						catch (Exception exc)
						{
							SetBusy(false, "Signing in");
							Log.ErrorException("Error when Logging in", exc);
							UserDialogs.Alert("Unable to sign in.  Please check your username/password, and ensure you have verified your email address.", "Log-in Error", "OK");
						}
					}
				}, () => {
					// The command can always run, and the final true lets MvvmCross start it again
					// while an earlier run is still in progress.
					return true;
				}, true);
			}
		}
		public IMvxAsyncCommand ForgotPasswordCommand
		{
			get
			{
				return new MvxAsyncCommand(async () => {
					await NavigationService.Navigate<ForgotPasswordViewModel>();
				});
			}
		}

		public IMvxAsyncCommand SendEmailCommand
		{
			get
			{
				return new MvxAsyncCommand(async () =>
				{
					if (string.IsNullOrEmpty(Email))
					{
						UserDialogs.Alert("Please enter an email address in the email field.", "Invalid Email", null);
					}
					else
					{
						// The confirm dialog returns at once, and the user's answer is delivered
						// later to OnConfirm through OnAction.
						var confirmConfig = new ConfirmConfig();
						var str = new StringBuilder();
						str.AppendLine($"Are you sure you wish to resend an email verification to '{Email}'.");
						confirmConfig.Message = str.ToString();
						confirmConfig.OkText = "YES";
						confirmConfig.CancelText = "NO";
						confirmConfig.Title = "Resend Email Verification?";
						confirmConfig.OnAction = OnConfirm;
						UserDialogs.Confirm(confirmConfig);
					}
				}, () => true, true);
			}
		}

		private async void OnConfirm(bool confirm)
		{
			if (confirm)
			{
				SetBusy(true, "Sending Email Verification");
				await Task.Run(() => {
					try
					{
						var result = _authenticationService.SendVerifyEmail(Email);
						SetBusy(false, "Sending Email Verification");
						// Only a successful result shows a toast; an unsuccessful one ends
						// silently after the busy state is cleared.
						if (result.IsSuccess)
						{
							UserDialogs.Toast("Verification email sent.");
						}
					}
					catch (Exception)
					{
						SetBusy(false, "Sending Email Verification");
						UserDialogs.Alert("Something went wrong when trying to send email. Please contact support.", null, null);
					}
				});
			}
		}
		public IMvxAsyncCommand RegisterCommand
		{
			get
			{
				return new MvxAsyncCommand(async () => {
					await NavigationService.Navigate<RegisterViewModel>();
				});
			}
		}
		#endregion

		#region Properties

		private string _email;
		[Required(ErrorMessage = "Email is required")]
		[System.ComponentModel.DataAnnotations.EmailAddress(ErrorMessage = "Invalid Email Address")]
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

		private string _password;
		public string Password
		{
			get => _password;
			set
			{
				if (string.Equals(_password, value, StringComparison.Ordinal))
				{
					return;
				}

				_password = value;
				RaisePropertyChanged(() => Password);
			}
		}
		#endregion
	}
}
