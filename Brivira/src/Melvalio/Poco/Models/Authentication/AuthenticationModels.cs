/*
 * Request and reply bodies for login, password reset and checking whether an account exists.
 */
namespace Melvalio.Poco.Models.Authentication
{
    public class LoginRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class PasswordResetRequest
    {
        public string Email { get; set; }
    }

    public class AccountExistsResponse
    {
        public bool AccountExists { get; set; }
    }
}
