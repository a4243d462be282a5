/*
 * Reply from address validation: error messages, whether the address was corrected, and the
 * corrected address.
 */
using System.Collections.Generic;

namespace Melvalio.Poco.Models.Loyalty
{
    public class AddressValidationResult
    {
        /// <summary>
        /// Starts empty, so callers can check Count without a null test.
        /// </summary>
        public List<string> Errors { get; set; } = new List<string>();
        public bool AddressWasFixed { get; set; }
        public ValidatedAddress FixedAddress { get; set; }
    }

    public class ValidatedAddress
    {
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
        public string Country { get; set; }
    }
}
