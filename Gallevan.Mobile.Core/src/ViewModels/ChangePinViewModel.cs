/*
 * Lets the user replace a four-character PIN. Initialize loads the current PIN from the account
 * service into UserPin, the view binds the old, new and confirm fields, and ConfirmCommand checks
 * them with data annotations before sending only the new PIN to the service. The old PIN is
 * checked here on the device, because the Compare rule on PIN measures it against UserPin, so a
 * confirm can only pass after Initialize has loaded it. A successful save and CancelCommand both
 * close the screen through the navigation service.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.File;
using System.Threading.Tasks;
using Gallevan.Mobile.Common.MobileApiModels;
using Gallevan.Mobile.Core.Services;
using System.ComponentModel.DataAnnotations;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class ChangePinViewModel : ViewModelBase
    {
        private readonly IAccountService _accountService;
        private readonly IMvxFileStore _fileStore;
        private string _pin;
        private string _newPin;
        private string _confirmPin;
        /// <summary>
        /// Holds the PIN fetched in Initialize; after a successful change it is not refreshed,
        /// because the screen closes at that point.
        /// </summary>
        private string _userPin;

        public ChangePinViewModel(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings, IUserDialogs userDialogs,
            IAccountService accountSvc, IMvxFileStore fileStore) : base(navigation, mvxLogProvider, settings, userDialogs)
        { 
            _accountService = accountSvc;
            _fileStore = fileStore;
        }

        public override async Task Initialize()
        {
            // The old PIN typed on this screen is checked against the user's PIN on the server.
            await Task.Run(() => { UserPin = _accountService.GetUserPIN().userPin; });
            // The base runs only after the PIN fetch finishes; an exception from GetUserPIN is
            // rethrown by the await, so the base never runs in that case.
            await base.Initialize();
        }

        public override void Prepare()
        {
            base.Prepare();
            // Refreshes every binding so the view reads the current field values.
            RaiseAllPropertiesChanged();
        }

        public IMvxAsyncCommand ConfirmCommand
        {
            get
            {
                return new MvxAsyncCommand(async () => {
                    // As on the password screen, busy starts before validation, and the closing
                    // SetBusy(false) covers every path.
                    SetBusy(true, "Changing PIN");

                    List<string> results;

                    // Each failed rule adds one line, e.g. a new PIN of "123" with a confirm entry
                    // of "1234" fails both the length rule and the match rule, giving two lines in
                    // the alert.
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

                            bool pinChanged = false;
                            // The flag becomes true as soon as SetUserPIN returns, so the "could
                            // not be changed" alert shows only if that line is changed; failures
                            // arrive through the catch block.
                            await Task.Run(() => {
                                // Only the new PIN is sent; the old PIN is checked on the device
                                // by the Compare rule against UserPin.
                                _accountService.SetUserPIN(NewPIN);
                                pinChanged = true;
                            });

                            if (pinChanged == false)
                            {
                                UserDialogs.Alert(
                                    "PIN could not be changed. Please check that the old PIN is correct",
                                    "Password Change Error", "OK");
                            }
                            else
                            {
                                await NavigationService.Close(this);
                            }
                        }
                        catch (Exception e)
                        {
                            // On an exception busy is cleared here and again after the if/else,
                            // and the screen stays open with the typed values.
                            SetBusy(false, "Changing PIN");
                            Log.ErrorException("Error when registering user", e);
                            UserDialogs.Alert("Something went wrong with changing PIN. Please try again later",
                                "PIN Change Error", "OK");
                        }
                    }
                    // Reached on every path, including failed validation, so the busy indicator
                    // started at the top is always cleared.
                    SetBusy(false, "Changing PIN");
                });
            }
        }

        public IMvxAsyncCommand CancelCommand
        {
            get
            {
                return new MvxAsyncCommand(async () => {
                    // Closes without validating or sending anything, so typed values are
                    // discarded.
                    await NavigationService.Close(this);
                });
            }
        }

        /// <summary>
        /// Compare("UserPin") means the old PIN must equal UserPin exactly; if UserPin is null, any
        /// non-null entry fails with "Old PIN is incorrect".
        /// </summary>
        [Required(ErrorMessage = "Old PIN is required"), DataType(DataType.Password), Compare("UserPin", ErrorMessage = "Old PIN is incorrect")]
        [StringLength(4, ErrorMessage = "Old PIN must be 4 characters", MinimumLength = 4)]
        public string PIN
        {
            // A maximum and minimum length of four means exactly four characters of any kind; no
            // rule requires digits.
            get => _pin;
            set
            {
                // Assigning a value ordinally equal to the current one is ignored, so no change
                // notification fires.
                if (string.Equals(_pin, value, StringComparison.Ordinal)) return;
                _pin = value;
                RaisePropertyChanged(() => PIN);
            }
        }

        [Required(ErrorMessage = "New PIN is required"), DataType(DataType.Password)]
        [StringLength(4, ErrorMessage = "New PIN must be 4 characters", MinimumLength = 4)]
        public string NewPIN
        {
            // No rule compares the new PIN with the old one, so entering the same four characters
            // again passes validation and is sent.
            get => _newPin;
            set
            {
                if (string.Equals(_newPin, value, StringComparison.Ordinal)) return;
                _newPin = value;
                RaisePropertyChanged(() => NewPIN);
            }
        }

        /// <summary>
        /// The match is character for character, so "1234" and "1234 " fail with "PINs must match",
        /// though the trailing space also fails the length rule.
        /// </summary>
        [Required(ErrorMessage = "Confirm PIN is required"), DataType(DataType.Password), Compare("NewPIN", ErrorMessage = "PINs must match")]
        [StringLength(4, ErrorMessage = "Confirm PIN must be 4 characters", MinimumLength = 4)]
        public string ConfirmPIN
        {
            get => _confirmPin;
            set
            {
                if (string.Equals(_confirmPin, value, StringComparison.Ordinal)) return;
                _confirmPin = value;
                RaisePropertyChanged(() => ConfirmPIN);
            }
        }

        /// <summary>
        /// The user's current PIN, loaded in Initialize.
        /// </summary>
        public string UserPin
        {
            get => _userPin;
            // The private setter means views can read UserPin but only this class, in Initialize,
            // assigns it.
            private set
            {
                if (string.Equals(_userPin, value, StringComparison.Ordinal)) return;
                _userPin = value;
                RaisePropertyChanged(() => UserPin);
            }
        }
    }
}
