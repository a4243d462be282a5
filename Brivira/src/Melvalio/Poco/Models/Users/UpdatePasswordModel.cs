/*
 * Body for a password change: email, old password and new password.
 */
namespace Melvalio.Poco.Models.Users
{
    public class UpdatePasswordModel
    {
        public string Email { get; set; }
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
    }
}
