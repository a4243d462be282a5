/*
 * Tests Validator's registration and address checks over tables of inputs. Registration returns
 * the message for the first missing field or null, and the address check must fail when any
 * required field is blank or either picker is null.
 */
using FenviTra.Shared.Helpers;
using Melvalio.Poco.Models.Loyalty;
using Xunit;

namespace Tests.Shared
{
    public class ValidatorTests
    {
        [Theory]
        [InlineData("", "Ann", "Lee", "pw", "An email address is required.")]
        [InlineData("a@b.c", " ", "Lee", "pw", "A first name is required.")]
        [InlineData("a@b.c", "Ann", null, "pw", "A last name is required.")]
        [InlineData("a@b.c", "Ann", "Lee", "", "A password is required.")]
        [InlineData("a@b.c", "Ann", "Lee", "pw", null)]
        public void RegistrationNamesTheFirstMissingField(string email, string first, string last, string password, string message)
        {
            // Fields are checked in the order email, first name, last name, password; a single
            // space counts as missing and null means valid.
            Assert.Equal(message, Validator.IsRegistrationValid(email, first, last, password));
        }

        /// <summary>
        /// blankField picks which entry of the field array to blank, and -1 leaves them all filled
        /// so the picker flags decide the result.
        /// </summary>
        [Theory]
        [InlineData(0, true, true, false)]
        [InlineData(1, true, true, false)]
        [InlineData(2, true, true, false)]
        [InlineData(3, true, true, false)]
        [InlineData(4, true, true, false)]
        [InlineData(5, true, true, false)]
        [InlineData(-1, false, true, false)]
        [InlineData(-1, true, false, false)]
        [InlineData(-1, true, true, true)]
        public void AddressNeedsEveryRequiredFieldAndBothPickers(int blankField, bool state, bool country, bool valid)
        {
            // Fields in argument order: first name, last name, street, city, ZIP, phone.
            var f = new[] { "Ann", "Lee", "1 Main St", "Town", "12345", "555-0100" };
            if (blankField >= 0)
                f[blankField] = "";
            Assert.Equal(valid, Validator.ValidateAddress(f[0], f[1], f[2], f[3], f[4], f[5],
                state ? new StateProvinceViewModel() : null, country ? new CountryViewModel() : null));
        }
    }
}
