/*
 * Wraps the Melvalio address endpoints: state and country lists, one address or all of a
 * customer's addresses, saving an address and validating it. Each method is a single SendAsync
 * call with the default authorization, so a failure surfaces as MelvalioException. No constructor
 * is declared, so instances always use the base class's shared HttpClient.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Melvalio.Poco.Models.Loyalty;

namespace Melvalio.SDK.Services
{
    public class AddressService : MelvalioServiceBase
    {
        public Task<List<StateProvinceViewModel>> GetStatesAsync()
        {
            return SendAsync<List<StateProvinceViewModel>>(HttpMethod.Get, "/api/addresses/states");
        }

        public Task<List<CountryViewModel>> GetCountriesAsync()
        {
            return SendAsync<List<CountryViewModel>>(HttpMethod.Get, "/api/addresses/countries");
        }

        public Task<AddressViewModel> GetAddressAsync(int addressId)
        {
            // The int id is appended as it is; integer ids need no escaping.
            return SendAsync<AddressViewModel>(HttpMethod.Get, "/api/addresses/" + addressId);
        }

        public Task<List<AddressViewModel>> GetAddressesAsync(int customerId)
        {
            return SendAsync<List<AddressViewModel>>(HttpMethod.Get, "/api/customers/" + customerId + "/addresses");
        }

        /// <summary>Adds the address when its Id is 0, else updates it; returns the stored one.</summary>
        public Task<AddressViewModel> AddUpdateAddressAsync(AddressViewModel address)
        {
            return SendAsync<AddressViewModel>(HttpMethod.Post, "/api/addresses", address);
        }

        public Task<AddressValidationResult> ValidateWithFedExAsync(AddressViewModel address)
        {
            return SendAsync<AddressValidationResult>(HttpMethod.Post, "/api/addresses/validate", address);
        }
    }
}
