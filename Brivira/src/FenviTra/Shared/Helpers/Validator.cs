using Melvalio.Poco.Models.Loyalty;

namespace FenviTra.Shared.Helpers
{
    public static class Validator
    {
        /// <summary>The message to show for the first missing field, or null when all are filled.</summary>
        public static string IsRegistrationValid(string email, string firstName, string lastName, string password)
        {
            if (string.IsNullOrWhiteSpace(email))
                return "An email address is required.";
            if (string.IsNullOrWhiteSpace(firstName))
                return "A first name is required.";
            if (string.IsNullOrWhiteSpace(lastName))
                return "A last name is required.";
            if (string.IsNullOrWhiteSpace(password))
                return "A password is required.";
            return null;
        }

        /// <summary>Whether every required field (all but the second address line) and both pickers are filled.</summary>
        public static bool ValidateAddress(string firstName, string lastName, string address1, string city, string zip,
            string phoneNumber, StateProvinceViewModel state, CountryViewModel country)
        {
            foreach (var field in new[] { firstName, lastName, address1, city, zip, phoneNumber })
            {
                if (string.IsNullOrWhiteSpace(field))
                    return false;
            }
            return state != null && country != null;
        }
    }
}
