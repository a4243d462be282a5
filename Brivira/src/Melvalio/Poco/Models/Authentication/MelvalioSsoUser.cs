/*
 * A single sign-on user with id, names, email and client id; UserService.CreateEcomCustomerAsync
 * posts it as the body.
 */
namespace Melvalio.Poco.Models.Authentication
{
    public class MelvalioSsoUser
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string ClientId { get; set; }
    }
}
