/*
 * Backs a sign-up screen by holding the entered name, email, phone, passwords and scancode as
 * bindable properties, each of which raises change notifications only when its value actually
 * changes. ConfirmCommand is enabled only while the terms are accepted. It validates the form,
 * registers the user on a worker thread, stores the email as the saved user name, and then asks
 * the authentication service to send a verification email. The login screen opens once the user
 * dismisses the success alert. The name and email setters also re-announce CanAddScancode and
 * AddExistingScancodeCommand, so the scancode button's enabled state follows the form as it is
 * filled in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Gallevan.Mobile.Common.MobileApiModels;
using Gallevan.Mobile.Core.Services;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Xamarin.Essentials;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class RegisterViewModel
        : ViewModelBase
    {
        private readonly IAccountService _accountService;
        private readonly IMvxFileStore _fileStore;
        private readonly MvxSubscriptionToken _scancodeToken;
        /// <summary>
        /// Backs ScancodeResponse; RemoveScancodeCommand resets it to null.
        /// </summary>
        private ValidateScancodeResponse _scancodeResponse;
        private string _firstName;
        private string _lastName;
        private string _email;
        private string _phone;
        private string _password;
        private string _confirmPassword;
        private string _scancode;
        private bool _isTermsAccepted;
        private bool _showScancodeLabel;

        /// <summary>
        /// Navigation, logging, settings and dialogs are handed to the base class, which exposes
        /// them here as NavigationService, Log, Settings and UserDialogs.
        /// </summary>
        public RegisterViewModel(
            IMvxNavigationService navigation,
            IMvxLogProvider mvxLogProvider,
            IAppSettings settings,
            IUserDialogs userDialogs,
            IAccountService accountSvc,
            IMvxFileStore fileStore,
            IMvxMessenger messenger
            ) : base(navigation, mvxLogProvider, settings, userDialogs)
        {
            _accountService = accountSvc;
            _fileStore = fileStore;
        }

        public ValidateScancodeResponse ScancodeResponse
        {
            get { return _scancodeResponse; }
            set {
                // Equals compares by reference unless ValidateScancodeResponse overrides equality;
                // assigning the same instance again raises no notification.
                if (Equals(_scancodeResponse, value)) { return; }
                _scancodeResponse = value;
                RaisePropertyChanged(() => ScancodeResponse);
            }
        }

        public async override Task Initialize()
        {
            await base.Initialize();
            // The field already defaults to false, so on a fresh instance this setter returns
            // early and raises nothing.
            IsTermsAccepted = false;
            // Re-announces the derived property so the scancode button's enabled state is
            // refreshed once initialisation completes.
            await RaisePropertyChanged(() => CanAddScancode);
        }

        public override void Prepare()
        {
            base.Prepare();
            // Forces every binding to re-read its property, including the command properties, so
            // each command is rebuilt against the current state.
            RaiseAllPropertiesChanged();
        }

        public bool CanAddScancode
        {
            get
            {
                // A value counts as filled as soon as it is non-null and non-empty, so whitespace
                // passes. For example, FirstName "A", LastName "" and Email "x" yield false.
                if (!string.IsNullOrEmpty(FirstName) && !string.IsNullOrEmpty(LastName) && !string.IsNullOrEmpty(Email)) {
                    return true;
                }
                else {
                    return false;
                }
            }
        }

        public IMvxAsyncCommand RemoveScancodeCommand
        {
            get
            {
                // Each read of this property builds a new command instance. Raising a change
                // notification on a command property makes bindings fetch a fresh command whose
                // can-execute check sees current values.
                return new MvxAsyncCommand(async () =>
                {
                    ScancodeResponse = null;
                    // Scancode is set to an empty string rather than null, while ScancodeResponse
                    // goes back to null.
                    Scancode = string.Empty;
                    ShowScancodeLabel = false;
                });
            }
        }

        public IMvxAsyncCommand ConfirmCommand
        {
            get
            {
                return new MvxAsyncCommand(async () =>
                {
                    // The busy indicator is switched on before validation, so it is already
                    // showing while any validation errors are displayed.
                    SetBusy(true, "Registering User");

                    List<string> validationErrors = new List<string>();

                    // Validate fills validationErrors with one message per failed rule; the
                    // messages are then shown together, one per line, in a single alert.
                    if (!Validate(this, out validationErrors)) {
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        foreach (string error in validationErrors) {
                            sb.AppendLine(error);
                        }
                        UserDialogs.Alert(sb.ToString(), "Errors", null);
                    }
                    else {
                        try {
                            // Captured by the lambda below, this is written on the worker thread
                            // and read only after the await has completed.
                            bool registrationResult = false;

                            await Task.Run(() =>
                            {
                                registrationResult = _accountService.RegisterUser(FirstName, LastName, Password, Email, Phone);
                                if (registrationResult) {
                                    // The email becomes the stored user name only when
                                    // registration reports success.
                                    Settings.UserNameStored = Email;
                                }
                            });

                            // A false result shows no dialog; control falls through to the final
                            // SetBusy call.
                            if (registrationResult) {
                                SetBusy(false, "Registering User");
                                SetBusy(true, "Sending Email Verification");
                                // SendVerifyEmail is synchronous too, so it also runs on a worker
                                // thread, after the registration task has completed.
                                var svcResponse = await Task.Run(() => Mvx.IoCProvider.Resolve<IAuthenticationService>().SendVerifyEmail(Email));
                                SetBusy(false, "Sending Email Verification");

                                if (svcResponse.IsSuccess) {
                                    var opts = new AlertConfig();
                                    var sb = new System.Text.StringBuilder();
                                    sb.AppendLine(string.Format("A verification email has been sent to email address  '{0}'. Please verify your email address before you can login.", Email));
                                    opts.Message = sb.ToString();
                                    opts.OkText = "OK";
                                    opts.Title = "Email Verification Sent";
                                    // Navigation waits until the user taps OK, so the verification
                                    // message is read before the login screen opens.
                                    opts.OnAction = () =>
                                    {
                                        NavigationService.Navigate<LoginViewModel>();
                                    };
                                    UserDialogs.Alert(opts);
                                }
                                else {
                                    UserDialogs.Alert(svcResponse.ErrorMessage, "Email send Error", null);
                                }
                            }
                        }
                        catch (ArgumentException ex) {
                            SetBusy(false, "");
                            Log.ErrorException("Error when registering user", ex);
                            UserDialogs.Alert(ex.Message, "Registration Error", "OK");
                        }
                        catch (Exception ex) {
                            SetBusy(false, "");
                            Log.ErrorException("Error when registering user", ex);
                            UserDialogs.Alert("Something went wrong with Registration. Please try again later", "Registration Error", "OK");
                        }
                    }

                    // This runs after the success, failure and exception paths alike, so the busy
                    // indicator is cleared however the attempt ended.
                    SetBusy(false, "Registering User");
                }, () => IsTermsAccepted);
            }
        }

        public IMvxAsyncCommand TermsCommand
        {
            get
            {
                return new MvxAsyncCommand(async () =>
                {
                    try {
                        // Opening a link that the platform cannot handle lands in the catch below
                        // and shows an alert instead of crashing.
                        await Launcher.OpenAsync(new Uri("https://www.vendor.example/termsofservice"));
                    }
                    catch (Exception ex) {
                        Log.ErrorException("Unable to open Terms of Service URL", ex);
                        UserDialogs.Alert("Something went wrong opening Terms of Service. Please try again later", "Browser Error", "OK");
                    }
                });
            }
        }

        public IMvxAsyncCommand AddExistingScancodeCommand
        {
            get
            {
                return new MvxAsyncCommand(async () =>
                {
                    // The current first name, last name and email are passed to the next screen
                    // inside an AddCardModel.
                    await NavigationService.Navigate<AddExistingScancodeViewModel, AddCardModel>(new AddCardModel(FirstName, LastName, Email, false));
                }, ()=>  CanAddScancode);
            }
        }

       public IMvxAsyncCommand CancelCommand
        {
            get
            {
                return new MvxAsyncCommand(async () =>
                {
                    // Closes this screen without clearing or saving any of the entered values.
                    await NavigationService.Close(this);
                });
            }
        }

        [Required(ErrorMessage = "First name is required")]
        public string FirstName {
            get { return _firstName; }
            set {
                // Ordinal comparison treats a change of case as a change. A switch between null
                // and an empty string also counts, so either one raises notifications.
                if (string.Equals(_firstName, value, StringComparison.Ordinal)) { return; }

                _firstName = value;
                // CanAddScancode has no setter of its own, so each field it depends on must
                // announce it when that field changes.
                RaisePropertyChanged(() => CanAddScancode);
                RaisePropertyChanged(() => AddExistingScancodeCommand);
                RaisePropertyChanged(() => FirstName);
            }
        }

        [Required(ErrorMessage = "Last name is required")]
        public string LastName {
            get { return _lastName; }
            set {
                if (string.Equals(_lastName, value, StringComparison.Ordinal)) { return; }

                _lastName = value;
                RaisePropertyChanged(() => CanAddScancode);
                RaisePropertyChanged(() => AddExistingScancodeCommand);
                RaisePropertyChanged(() => LastName);
            }
        }

        [Required(ErrorMessage = "Email is required")]
        [EmailAddress(ErrorMessage = "Invalid Email Address")]
        public string Email {
            get { return _email; }
            set {
                if (string.Equals(_email, value, StringComparison.Ordinal)) { return; }

                _email = value;
                RaisePropertyChanged(() => CanAddScancode);
                RaisePropertyChanged(() => AddExistingScancodeCommand);
                RaisePropertyChanged(() => Email);
            }
        }

        [Required(ErrorMessage = "Phone is required")]
        public string Phone {
            get { return _phone; }
            set {
                if (string.Equals(_phone, value, StringComparison.Ordinal)) { return; }

                _phone = value;
                RaisePropertyChanged(() => Phone);
            }
        }

        [Required(ErrorMessage = "Password is required")]
        [DataType(DataType.Password)]
        [StringLength(255, ErrorMessage = "Must be between 8 and 255 characters", MinimumLength = 8)]
        public string Password {
            get { return _password; }
            set {
                if (string.Equals(_password, value, StringComparison.Ordinal)) { return; }

                _password = value;
                RaisePropertyChanged(() => Password);
            }
        }

        [Required(ErrorMessage = "Re-enter Password is required")]
        [DataType(DataType.Password)]
        [Compare("Password", ErrorMessage = "Passwords must match")]
        [StringLength(255, ErrorMessage = "Must be between 8 and 255 characters", MinimumLength = 8)]
        public string ConfirmPassword {
            get { return _confirmPassword; }
            set {
                if (string.Equals(_confirmPassword, value, StringComparison.Ordinal)) { return; }

                _confirmPassword = value;
                RaisePropertyChanged(() => ConfirmPassword);
            }
        }

        /// <summary>
        /// This property is not a validated field; RemoveScancodeCommand empties it.
        /// </summary>
        public string Scancode {
            get { return _scancode; }
            set {
                if (string.Equals(_scancode, value, StringComparison.Ordinal)) { return; }

                _scancode = value;
                RaisePropertyChanged(() => Scancode);
            }
        }

        public bool IsTermsAccepted {
            get { return _isTermsAccepted; }
            set {
                if (_isTermsAccepted == value) { return; }
                _isTermsAccepted = value;
                // Announcing ConfirmCommand makes bindings fetch a new command whose can-execute
                // check sees the updated acceptance flag.
                RaisePropertyChanged(() => ConfirmCommand);
                RaisePropertyChanged(() => IsTermsAccepted);
            }
        }

        /// <summary>
        /// RemoveScancodeCommand sets this to false.
        /// </summary>
        public bool ShowScancodeLabel {
            get { return _showScancodeLabel; }
            set {
                if (_showScancodeLabel == value) {
                    return;
                }

                _showScancodeLabel = value;
                RaisePropertyChanged(() => ShowScancodeLabel);
            }
        }
    }
}
