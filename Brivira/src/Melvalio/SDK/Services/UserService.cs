/*
 * Calls the Melvalio user endpoints: the signed-in user's info, profile updates, and finding or
 * creating the user's ecommerce customer. All calls go through SendAsync with authorization, and
 * only the customer lookup treats 404 as a null result instead of an error.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Melvalio.Poco.Models.Authentication;
using Melvalio.Poco.Models.Inventory;
using Melvalio.Poco.Models.Users;

namespace Melvalio.SDK.Services
{
    public class UserService : MelvalioServiceBase
    {
        public UserService(HttpClient httpClient = null) : base(httpClient)
        {
        }

        public Task<MyInfoViewModel> GetMyInfoAsync()
        {
            return SendAsync<MyInfoViewModel>(HttpMethod.Get, "/api/users/me");
        }

        public Task<UserViewModel> UpdateAsync(UserViewModel model)
        {
            return SendAsync<UserViewModel>(HttpMethod.Put, "/api/users", model);
        }

        /// <summary>The user's ecommerce customer, or null when none exists yet.</summary>
        public Task<EcomCustomer> GetEcomCustomerAsync(string userId)
        {
            // The id is escaped into one path segment, so a b becomes a%20b; a null id gives an
            // empty segment.
            return SendAsync<EcomCustomer>(HttpMethod.Get, "/api/users/" + Uri.EscapeDataString(userId ?? "") + "/ecom-customer", nullIfNotFound: true);
        }

        public Task<EcomCustomer> CreateEcomCustomerAsync(MelvalioSsoUser user)
        {
            return SendAsync<EcomCustomer>(HttpMethod.Post, "/api/users/ecom-customer", user);
        }
    }
}
