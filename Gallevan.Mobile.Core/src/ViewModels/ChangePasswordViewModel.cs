/*
 * Backs a change-password screen whose three password fields are checked with data-annotation
 * attributes before anything is sent. The confirm command validates and shows any errors in one
 * alert. If validation passes, it calls the account service on a pool thread. On success it
 * authenticates again with the new password and closes the screen; on a false result or an
 * exception it shows an alert and stays open. The cancel command only closes the screen.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.File;
using MvvmCross.Commands;
using Acr.UserDialogs;
using Gallevan.Mobile.Common.MobileApiModels;
using Gallevan.Mobile.Core.Services;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class ChangePasswordViewModel : ViewModelBase
    {
        private readonly IAccountService _accountService;
        private readonly IMvxFileStore _fileStore;
        private string _oldPassword;
        private string _newPassword;
        private string _confirmPassword;

        public ChangePasswordViewModel(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings, IUserDialogs userDialogs,
            IAccountService accountSvc, IMvxFileStore fileStore) : base(navigation, mvxLogProvider, settings, userDialogs)
        { 
            _accountService = accountSvc;
            _fileStore = fileStore;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
        }

        /// <summary>
        /// Raising change notifications for every property lets bound views read the current
        /// password values, which are null until the user types, once navigation has prepared the
        /// model.
        /// </summary>
        public override void Prepare()
        {
            base.Prepare();
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Each read of this property builds a new command. Busy is set before validation, and the
        /// trailing SetBusy(false) runs on every path, including validation failure and caught
        /// exceptions.
        /// </summary>
        public IMvxAsyncCommand ConfirmCommand
        {
            get
            {
                return new MvxAsyncCommand(async () => {
                SetBusy(true, "Changing Password");

                List<string> results;

                // Validate applies the attributes on the properties below. On failure, each
                // message collected in results goes on its own line in a single alert, and the
                // service is never called.
                if (!Validate(this, out results))
                    {
                        var messageBuilder = new StringBuilder();
                        foreach (var err in results) messageBuilder.AppendLine(err);

                        UserDialogs.Alert(messageBuilder.ToString(), "Errors");
                    }
                    else
                    {
                        try
                        {
                            bool passwordChanged = false;
                            // ChangePassword is a synchronous call, so it runs on a pool thread.
                            // Its result is captured in the local and read once the await
                            // completes.
                            await Task.Run(() => {
                                passwordChanged = _accountService.ChangePassword(OldPassword, NewPassword);
                            });

                            if (passwordChanged == false)
                            {
                                UserDialogs.Alert(
                                    "Password could not be changed. Please check that the old password is correct",
                                    "Password Change Error", "OK");
                            }
                            else
                            {
                                // After a successful change, the account is authenticated with the
                                // profile's user name and the new password before the screen
                                // closes. The return value of Authenticate is not checked.
                                _accountService.Authenticate(UserProfile.UserName, NewPassword);
                                await NavigationService.Close(this);
                            }
                        }
                        catch (Exception e)
                        {
                            SetBusy(false, "Changing Password");
                            Log.ErrorException("Error when registering user", e);
                            UserDialogs.Alert("Something went wrong with changing password. Please try again later",
                                "Password Change Error", "OK");
                        }
                    }
                    SetBusy(false, "Changing Password");
                });
            }
        }

        public IMvxAsyncCommand CancelCommand
        {
            get
            {
                return new MvxAsyncCommand(async () => {
                    await NavigationService.Close(this);
                });
            }
        }

        /// <summary>
        /// A null or empty value fails Required, and a 7-character value fails the 8–255 length
        /// rule, so either blocks the service call.
        /// </summary>
        [Required(ErrorMessage = "Old Password is required"), DataType(DataType.Password)]
        [StringLength(255, ErrorMessage = "Must be between 8 and 255 characters", MinimumLength = 8)]
        public string OldPassword
        {
            get => _oldPassword;
            set
            {
                // Ordinal comparison means an identical string raises no notification, while a
                // change that differs only in letter case does.
                if (string.Equals(_oldPassword, value, StringComparison.Ordinal)) return;
                _oldPassword = value;
                RaisePropertyChanged(() => OldPassword);
            }
        }

        [Required(ErrorMessage = "New Password is required"), DataType(DataType.Password)]
        [StringLength(255, ErrorMessage = "Must be between 8 and 255 characters", MinimumLength = 8)]
        public string NewPassword
        {
            get => _newPassword;
            set
            {
                if (string.Equals(_newPassword, value, StringComparison.Ordinal)) return;
                _newPassword = value;
                RaisePropertyChanged(() => NewPassword);
            }
        }

        /// <summary>
        /// Compare checks this value against NewPassword, so "abcdefgh" against "abcdefgH" fails
        /// with "Passwords must match" even though both meet the length rule.
        /// </summary>
        [Required(ErrorMessage = "Re-enter Password is required"), Compare("NewPassword", ErrorMessage = "Passwords must match"), DataType(DataType.Password)]
        [StringLength(255, ErrorMessage = "Must be between 8 and 255 characters", MinimumLength = 8)]
        public string ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                if (string.Equals(_confirmPassword, value, StringComparison.Ordinal)) return;
                _confirmPassword = value;
                RaisePropertyChanged(() => ConfirmPassword);
            }
        }
    }
}
