using System;
using System.Net.Http;
using System.Threading.Tasks;
using Brivira.Shared.Helpers;
using Melvalio.Poco.Models.Authentication;

namespace Melvalio.SDK.Services
{
    public class AuthenticationService : MelvalioServiceBase
    {
        /// <summary>Signs in and stores the token, which every later call (and IsLoggedIn) reads.</summary>
        public async Task<AccessTokenResponse> LoginAsync(string username, string password)
        {
            var response = await SendAsync<AccessTokenResponse>(HttpMethod.Post, "/api/auth/login",
                new LoginRequest { Username = username, Password = password }, authorize: false);
            Settings.AccessToken = response.AccessToken;
            return response;
        }

        /// <param name="authorize">Whether the stored token, if any, goes with the request.</param>
        public Task<AccountExistsResponse> CheckForAccountAsync(string email, bool authorize = true)
        {
            return SendAsync<AccountExistsResponse>(HttpMethod.Get, "/api/auth/account-exists?email=" + Uri.EscapeDataString(email ?? ""), authorize: authorize);
        }

        public Task RequestPasswordResetAsync(string email)
        {
            return SendAsync<object>(HttpMethod.Post, "/api/auth/password-reset", new PasswordResetRequest { Email = email }, authorize: false);
        }

        /// <summary>The stored token, or null when nobody is signed in.</summary>
        public AccessTokenResponse GetCurrentAccessToken()
        {
            var token = Settings.AccessToken;
            return string.IsNullOrEmpty(token) ? null : new AccessTokenResponse { AccessToken = token };
        }
    }
}
