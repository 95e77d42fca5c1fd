/*
 * Collects an email address and asks the authentication service for a password-reset email.
 * EmailMeCommand first checks Email against its attributes and, on failure, shows the messages and
 * stays on the page. On success, a worker task sets the busy state, calls ForgotPassword, shows a
 * toast, clears busy and navigates to LoginViewModel. CancelCommand goes straight back to sign-in
 * with no validation or service call.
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

namespace Gallevan.Mobile.Core.ViewModels
{
	/// <summary>
	/// Collects an email address, asks the authentication service for a password-reset email, then
	/// returns to sign-in.
	/// </summary>
	public class ForgotPasswordViewModel : ViewModelBase
	{
		private readonly IAuthenticationService _authenticationService;
		public ForgotPasswordViewModel(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings, IUserDialogs userDialogs, IAuthenticationService authService)
			: base(navigation, mvxLogProvider, settings, userDialogs)
		{
			_authenticationService = authService;
		}


		public override async Task Initialize()
		{
			await base.Initialize();
		}

		#region CommandMethods
		/// <summary>
		/// Each read of this property builds a new command, and its can-execute delegate returns
		/// true, so the command is never disabled.
		/// </summary>
		public IMvxAsyncCommand EmailMeCommand
		{
			get
			{
				return new MvxAsyncCommand(async () =>
				{
					var errors = new List<string>();
					// Both attributes on Email are checked first; the alert lists each failing
					// message on its own line.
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
							// Awaiting Task.Run brings exceptions from the worker, including ones
							// from navigation, back into the catch below.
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
							// Busy is cleared here too, because an exception inside the worker
							// skips the SetBusy(false) call there.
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

		/// <summary>
		/// Required fails on null, empty or whitespace-only text. EmailAddress passes null, so a
		/// null Email yields only the "Email is required" message.
		/// </summary>
		[Required(ErrorMessage = "Email is required")]
		[System.ComponentModel.DataAnnotations.EmailAddress(ErrorMessage = "Invalid Email Address")]
		public string Email
		{
			get => _email;
			set
			{
				// Ordinal comparison means only an exact text change notifies bindings.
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
