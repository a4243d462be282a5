/*
 * The signed-in user's profile from UserService.GetMyInfoAsync, including marketing preference and
 * catalog subscription state.
 */
using System;

namespace Melvalio.Poco.Models.Users
{
    public class MyInfoViewModel
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public bool? ShouldReceiveMarketingUpdates { get; set; }
        public DateTime? CatalogSubscriptionEndDateUtc { get; set; }
        public bool ActiveSubscriptionForCatalog { get; set; }
    }
}
