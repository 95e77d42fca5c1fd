/*
 * Lets the user edit first name, last name, email and phone, starting from the cached user
 * profile. Each value is checked with data-annotation attributes before saving. The save command
 * sends the values to the account service on a pool thread. It then copies the fields returned by
 * the service back into the shared profile, shows a toast and closes the screen. Any exception,
 * including one thrown inside the pool-thread work, is caught and shown as a generic alert.
 */
using System;
using System.Text;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Collections.Generic;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using Gallevan.Mobile.Core.Services;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class EditPersonalInfoViewModel : ViewModelBase
    {
        private IAccountService _accountService;

        private string _firstName;
        private string _lastName;
        private string _email;
        private string _phone;

        public EditPersonalInfoViewModel(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings,
            IUserDialogs userDialogs, IAccountService accountSvc) : base(navigation, mvxLogProvider, settings, userDialogs)
        {
            _accountService = accountSvc;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // With no profile, the fields stay null and Required rejects every one of them on
            // save.
            if (UserProfile == null) return;

            // Backing fields are written directly, so no change notifications are raised here.
            _firstName = UserProfile.FirstName;
            _lastName = UserProfile.LastName;
            _phone = UserProfile.Phone;
            _email = UserProfile.Email;
        }

        [Required(ErrorMessage = "First name is required")]
        public string FirstName
        {
            get => _firstName;
            set
            {
                // Ordinal comparison raises a notification for a case-only change but none for an
                // identical value.
                if (string.Equals(_firstName, value, StringComparison.Ordinal)) return;
                _firstName = value;
                RaisePropertyChanged(() => FirstName);
            }
        }

        [Required(ErrorMessage = "Last name is required")]
        public string LastName
        {
            get => _lastName;
            set
            {
                if (string.Equals(_lastName, value, StringComparison.Ordinal)) return;
                _lastName = value;
                RaisePropertyChanged(() => LastName);
            }
        }

        /// <summary>
        /// The local part allows letters, digits and _ - . +; the domain is either dotted labels or
        /// a bracketed IPv4 prefix, ending in a suffix of two or more letters or 1–3 digits.
        /// </summary>
        [Required(ErrorMessage = "Email is required")]
        [RegularExpression(@"^([a-zA-Z0-9_\-\.\+]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\]?)$", ErrorMessage = "Invalid Email address")]
        public string Email
        {
            get => _email;
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal)) return;
                _email = value;
                RaisePropertyChanged(() => Email);
            }
        }

        [Required(ErrorMessage = "Phone is required")]
        public string Phone
        {
            get => _phone;
            set
            {
                if (string.Equals(_phone, value, StringComparison.Ordinal)) return;
                _phone = value;
                RaisePropertyChanged(() => Phone);
            }
        }

        /// <summary>
        /// Validation runs before busy is set, so an invalid form returns early with nothing to
        /// clear.
        /// </summary>
        public IMvxAsyncCommand SaveChangesCommand
        {
            get
            {
                return new MvxAsyncCommand(async () =>
                {
                    try
                    {
                        List<string> results;

                        // Validate checks the attributes on the four properties. Its messages are
                        // joined one per line into a single alert.
                        if (!Validate(this, out results))
                        {
                            var messageBuilder = new StringBuilder();
                            foreach (var err in results) messageBuilder.AppendLine(err);

                            UserDialogs.Alert(messageBuilder.ToString(), "Errors");
                            return;
                        }
                        SetBusy(true, "Updating Profile");

                        // The service call runs on a pool thread. Exceptions thrown inside surface
                        // at the await and reach the catch blocks below.
                        await Task.Run(() =>
                        {
                            // The service response, rather than the typed values, is what gets
                            // copied into the shared UserProfile.
                            var response = _accountService.UpdateProfile(FirstName, LastName, Email, Phone);

                            UserProfile.FirstName = response.firstName;
                            UserProfile.LastName = response.lastName;
                            UserProfile.Email = response.email;
                            UserProfile.Phone = response.phoneNumber;

                            UserDialogs.Toast("Profile udpated");
                            SetBusy(false, "Updating Profile");
                            // Busy is cleared before closing. The Close task is not awaited.
                            NavigationService.Close(this);
                        });
                    }
                    catch (ArgumentException e)
                    {
                        SetBusy(false, "");
                        Log.ErrorException("Error when registering user", e);
                        UserDialogs.Alert("Update profile encountered an error. Please try again later", "Update Profile Error", "OK");
                    }
                    catch (Exception e)
                    {
                        SetBusy(false, "");
                        Log.ErrorException("Error when registering user", e);
                        UserDialogs.Alert("Update profile encountered an error. Please try again later", "Update Profile Error", "OK");
                    }
                });
            }
        }
    }
}
