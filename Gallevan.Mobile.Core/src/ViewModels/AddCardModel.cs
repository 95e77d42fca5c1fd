/*
 * Carries a person's first name, last name, email and an existing-user flag; the constructor sets
 * all four, and every property stays writable afterward.
 */
using Gallevan.Mobile.Common.MobileApiModels;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class AddCardModel
    {
        public AddCardModel(string firstName, string lastName, string email, bool isExistingUser)
        {
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            IsExistingUser = isExistingUser;
        }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public bool IsExistingUser { get; set; }
    }
}
