/*
 * Lets a user enter or scan a scancode, checks it against their name and email through the account
 * service, and asks them to confirm the matched location. Prepare takes the AddCardModel and its
 * existing-user flag, and the name and email texts read from that model. VerifyCommand is enabled
 * only when a scancode is present. It validates on a worker thread, then shows a confirmation, an
 * already-exists alert or an error alert depending on the response. Confirming publishes a
 * ScancodeAddedMessage with the stored response and closes the page; declining shows an
 * explanation.
 */
using Acr.UserDialogs;
using Gallevan.Mobile.Core.Helpers;
using Gallevan.Mobile.Core.Services;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class AddExistingScancodeViewModel : ViewModelBase<AddCardModel>
    {
        private IAccountService _accountService;

        public AddExistingScancodeViewModel(IMvxNavigationService navigation,
                       IMvxLogProvider mvxLogProvider,
                       IAppSettings settings,
                       IUserDialogs userDialogs,
                       IAccountService accountService) : base(navigation, mvxLogProvider, settings, userDialogs)
        {
            _accountService = accountService;
        }

        public void LogError(string error, Exception ex)
        {
            Log.ErrorException(error, ex);
        }

        /// <summary>
        /// Setting the model re-raises the name and email texts because they are computed from it.
        /// </summary>
        private AddCardModel addCardModel;
        public AddCardModel AddCardModel
        {
            get => addCardModel;
            set
            {
                if (addCardModel == value) return;
                addCardModel = value;
                RaisePropertyChanged(() => NameText);
                RaisePropertyChanged(() => LastNameText);
                RaisePropertyChanged(() => EmailText);
                RaisePropertyChanged(() => AddCardModel);
            }
        }

        private bool isExistingUser;
        public bool IsExistingUser
        {
            get => isExistingUser;
            private set
            {
                if (isExistingUser == value) return;
                isExistingUser = value;
                RaisePropertyChanged(() => IsExistingUser);
            }
        }

        public override void Prepare(AddCardModel model)
        {
            base.Prepare();
            this.AddCardModel = model;
            // IsExistingUser has a private setter, so the model passed here is its only source.
            this.IsExistingUser = model.IsExistingUser;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // Refreshes the verify button's enabled state once initialization finishes.
            await RaisePropertyChanged(() => CanVerify);
        }

        /// <summary>
        /// These text properties dereference AddCardModel, so Prepare must run first. For example,
        /// first 'A' and last 'B' give 'A B'.
        /// </summary>
        public string NameText
        {
            get => string.Format("{0} {1}", AddCardModel.FirstName, AddCardModel.LastName);
        }

        public string LastNameText
        {
            // Gives the same first-and-last-name text as NameText.
            get => string.Format("{0} {1}", AddCardModel.FirstName, AddCardModel.LastName);
        }

        public string EmailText
        {
            get => AddCardModel.Email;
        }

        private bool isScanning;
        public bool IsScanning
        {
            get => isScanning;
            set
            {
                if (isScanning == value) return;
                isScanning = value;
                RaisePropertyChanged(() => IsScanning);
            }
        }

        private string _scancode;
        public string Scancode
        {
            get => _scancode;
            set
            {
                if (string.Equals(_scancode, value, StringComparison.Ordinal)) return;
                _scancode = value;
                // CanVerify depends on Scancode, so it and the command are re-raised.
                // RaiseAllPropertiesChanged then notifies every bound property as well.
                RaisePropertyChanged(() => CanVerify);
                RaisePropertyChanged(() => VerifyCommand);
                RaisePropertyChanged(() => Scancode);
                RaiseAllPropertiesChanged();
            }
        }

        public IMvxAsyncCommand DoScanCommand => new MvxAsyncCommand(async () => 
        {
            // Sets IsScanning to true and does nothing else; nothing here sets it back to false.
            IsScanning = true;
        });

        public IMvxAsyncCommand VerifyCommand =>
            new MvxAsyncCommand(async () =>
            {
                SetBusy(true, "Verifying  Scancode");

                await Task.Run(() =>
                {
                    try
                    {
                        // Runs on the worker thread started above, so the UI stays responsive
                        // while validation waits.
                        var response = _accountService.ValidateScancode(Scancode, AddCardModel.Email, AddCardModel.FirstName, AddCardModel.LastName, true);


                        // The cases are checked in order: a match wins over IsWebAccessExists, and
                        // the error alert appears only when neither applies. If both flags are
                        // false and the message is empty, nothing is shown.
                        if (response.IsMatched)
                        {
                            var alert = new ConfirmConfig();
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("Please confirm this is the location you want to associate with your account.");
                            sb.AppendLine($"'{response.LocationName}'");
                            alert.Message = sb.ToString();
                            alert.OkText = "YES";
                            alert.CancelText = "NO";
                            alert.Title = "Confirm Location";
                            alert.OnAction = ConfirmSelectAction;

                            // Stored before the dialog opens because ConfirmSelectAction reads it
                            // when the user answers.
                            ScancodeResponse = response;
                            UserDialogs.Confirm(alert);

                        }

                        else if (response.IsWebAccessExists)
                        {
                            UserDialogs.Alert(response.ErrorMessage, "User Already Exists", null);
                        }
                        else if (!string.IsNullOrEmpty(response.ErrorMessage))
                        {
                            UserDialogs.Alert(response.ErrorMessage, "Couldn't Verify", null);

                        }

                        // The busy indicator clears while the confirmation may still be open,
                        // since Confirm returns without waiting for the answer.
                        SetBusy(false, "Verifying  Scancode");

                    }

                    catch (Exception ex)
                    {
                        Log.ErrorException("Error when trying to claim Award", ex);
                        UserDialogs.Alert(ex.Message, "Error", null);
                        SetBusy(false, "Verifying  Scancode");

                    }
                });
            }, () => CanVerify, true);

        private Common.MobileApiModels.ValidateScancodeResponse scancodeResponse;
        public Common.MobileApiModels.ValidateScancodeResponse ScancodeResponse
        {
            get => scancodeResponse;
            private set
            {
                if (scancodeResponse == value) return;
                scancodeResponse = value;
                RaisePropertyChanged(() => ScancodeResponse);
            }
        }

        public bool CanVerify
        {
            // A null or empty scancode disables verification.
            get => !string.IsNullOrEmpty(Scancode);
        }


        private void ConfirmSelectAction(bool confirmation)
        {

            if (confirmation)
            {
                // The messenger is resolved from the container at this point rather than injected
                // through the constructor.
                var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

                Log.Trace($"MERGE PUBLISH EVENT - MergeScancode service call at {DateTime.Now}  scancode to - {Scancode}   ");

                // Sends the validated response, the existing-user flag and the entered scancode to
                // subscribers.
                messenger.Publish(new ScancodeAddedMessage(this, ScancodeResponse, IsExistingUser, Scancode));

                NavigationService.Close(this);
            }
            else
            {
                UserDialogs.Alert("Scancodes can only be added to your account that reside in the same location at the location you are attempting to register at.  Please contact support to transfer your scancode from a different location or add a different scancode.");
            }


        }
    }


}
