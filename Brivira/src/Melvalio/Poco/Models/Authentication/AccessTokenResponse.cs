/*
 * Token reply after sign-in: the token, the user's id and an optional expiry time.
 */
using System;

namespace Melvalio.Poco.Models.Authentication
{
    public class AccessTokenResponse
    {
        public string AccessToken { get; set; }
        public string UserId { get; set; }
        public DateTime? ExpiresUtc { get; set; }
    }
}
