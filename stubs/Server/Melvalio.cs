// Stand-in for the Melvalio API (sign-in, users, ecom customers, addresses, reward points) that Brivira's
// Melvalio SDK calls under /melvalio; failures answer {"Message": "..."}.
using System.Linq;
using System.Threading.Tasks;
using Melvalio.Poco.Models.Authentication;
using Melvalio.Poco.Models.Inventory;
using Melvalio.Poco.Models.Loyalty;
using Melvalio.Poco.Models.Users;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class StandInServer
    {
        static void MapMelvalio(WebApplication app, Store store)
        {
            app.MapPost("/melvalio/api/auth/login", async Task<IResult> (HttpContext c) =>
            {
                var m = await Body<LoginRequest>(c);
                var user = store.Login(m.Username, m.Password);
                var token = store.IssueToken(user);
                return Json(new AccessTokenResponse { AccessToken = token.Token, UserId = user.Id, ExpiresUtc = token.ExpiresUtc });
            });
            app.MapGet("/melvalio/api/auth/account-exists", (HttpContext c) => Json(new AccountExistsResponse { AccountExists = store.UserByEmail(Q(c, "email")) != null }));
            app.MapPost("/melvalio/api/auth/password-reset", async Task<IResult> (HttpContext c) => { store.RequestPasswordReset((await Body<PasswordResetRequest>(c)).Email); return Results.Ok(); });

            var api = Authorized(app, store, "/melvalio/api");
            UserViewModel UserView(UserRow u) => new UserViewModel
            {
                Id = u.Id, FirstName = u.FirstName, LastName = u.LastName, Email = u.Email, IsActive = u.IsActive, ShouldReceiveMarketingUpdates = u.ShouldReceiveMarketingUpdates
            };
            api.MapGet("/users/me", (HttpContext c) =>
            {
                var u = U(c);
                return Json(new MyInfoViewModel
                {
                    Id = u.Id, FirstName = u.FirstName, LastName = u.LastName, Email = u.Email, ShouldReceiveMarketingUpdates = u.ShouldReceiveMarketingUpdates,
                    CatalogSubscriptionEndDateUtc = u.SubscriptionEndUtc, ActiveSubscriptionForCatalog = u.Subscribed && u.SubscriptionRenews
                });
            });
            api.MapPut("/users", async Task<IResult> (HttpContext c) =>
            {
                var m = await Body<UserViewModel>(c);
                store.UpdateProfile(U(c), m.Id, m.FirstName, m.LastName, m.Email, m.ShouldReceiveMarketingUpdates, m.IsActive);
                return Json(UserView(U(c)));
            });
            api.MapGet("/users/{userId}/ecom-customer", (HttpContext c, string userId) =>
                userId != U(c).Id ? throw new Refusal(403, "You can only read your own customer.")
                : store.CustomerOf(U(c)) is CustomerRow k ? Json(new EcomCustomer { Id = k.Id }) : Json(new { Message = "No customer exists for this user." }, 404));
            api.MapPost("/users/ecom-customer", async Task<IResult> (HttpContext c) =>
            {
                var m = await Body<MelvalioSsoUser>(c);
                if (m.Id != U(c).Id)
                    throw new Refusal(403, "You can only create your own customer.");
                var customer = store.CustomerOf(U(c));
                if (customer == null)
                    store.Customers.Add(customer = new CustomerRow { Id = store.Customers.Select(k => k.Id).DefaultIfEmpty(100).Max() + 1, UserId = U(c).Id });
                return Json(new EcomCustomer { Id = customer.Id });
            });
            api.MapGet("/addresses/states", () => Json(store.States));
            api.MapGet("/addresses/countries", () => Json(store.Countries));
            api.MapGet("/addresses/{id:int}", (HttpContext c, int id) => Json(store.OwnAddress(U(c), id)));
            api.MapGet("/customers/{customerId:int}/addresses", (HttpContext c, int customerId) =>
                store.CustomerOf(U(c))?.Id == customerId ? Json(store.Addresses.Where(a => a.CustomerId == customerId)) : throw new Refusal(403, "This customer is not yours."));
            api.MapPost("/addresses", async Task<IResult> (HttpContext c) => Json(store.SaveAddress(U(c), await Body<AddressViewModel>(c))));
            api.MapPost("/addresses/validate", async Task<IResult> (HttpContext c) => Json(store.ValidateAddress(await Body<AddressViewModel>(c))));
            api.MapGet("/reward-points/current", (HttpContext c) => Json(new Melvalio.Poco.Models.RewardPoints.RewardPointsCurrentAvailableModel { Points = U(c).Points }));
            api.MapGet("/reward-points/history", (HttpContext c) => Json(U(c).PointsHistory.OrderByDescending(h => h.DateCreatedUtc)));
        }
    }
}
