/*
 * A customer's postal address with contact details, using integer ids for the customer, state or
 * province and country alongside their names.
 */
namespace Melvalio.Poco.Models.Loyalty
{
    public class AddressViewModel
    {
        public int Id { get; set; }
        public int CustomerId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        /// <summary>
        /// Nullable, unlike CountryId, so an address may have no state or province.
        /// </summary>
        public int? StateProvinceId { get; set; }
        public string StateProvinceName { get; set; }
        public string Zip { get; set; }
        public int CountryId { get; set; }
        public string CountryName { get; set; }
        public string PhoneNumber { get; set; }
    }
}
