/*
 * User data sent to and returned by UserService.UpdateAsync, with the active flag, marketing
 * preference and two update flags.
 */
namespace Melvalio.Poco.Models.Users
{
    public class UserViewModel
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public bool IsActive { get; set; }
        public bool? ShouldReceiveMarketingUpdates { get; set; }
        public bool UpdateECom { get; set; }
        public bool Update4Dof { get; set; }
    }
}
