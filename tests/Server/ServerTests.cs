/*
 * Runs the app's server-facing clients end to end against the shared ServerFixture: ServiceApi and
 * ServiceApiBase, the Melvalio SDK services and the notifications service. Each test signs in
 * through the fixture, calls the clients and asserts on their results, error messages and raised
 * events. Tests seed data directly through fx.Store (grants of purchases, points and
 * subscriptions) and then check that the server-side rules show through the client. Sign-in state,
 * the stored access token, the server URL environment variable and static events are process-wide,
 * so tests that change them put them back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using FenviTra.Poco.Models;
using FenviTra.Shared.Models;
using FenviTra.Shared.Service;
using Melvalio.Poco.Enums;
using Melvalio.Poco.Exceptions;
using Melvalio.Poco.Models.Authentication;
using Melvalio.Poco.Models.Catalog;
using Melvalio.Poco.Models.InAppPurchases;
using Melvalio.Poco.Models.Loyalty;
using Melvalio.Poco.Models.Users;
using Melvalio.SDK.Services;
using Notifications.SDK.Configuration;
using Notifications.SDK.Events;
using Notifications.SDK.Exceptions;
using Notifications.SDK.Service;
using Plugin.Settings;
using Tests.Support;
using Xunit;

namespace Tests.Server
{
    /// <summary>ServiceApi, the Melvalio SDK and Notifications.SDK's NotificationService called as the app calls them, against the server stand-in.</summary>
    public class ServerTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// One fixture instance is shared by every test in this class, so its store and sign-in
        /// state carry over between tests.
        /// </summary>
        readonly ServerFixture fx;
        /// <summary>
        /// A new ServiceApi is created on every read, so anything a test relies on between calls
        /// lives outside the instance, in static state such as ServiceApiBase.IsLoggedIn and
        /// CrossSettings.
        /// </summary>
        static ServiceApi Api => new ServiceApi();

        public ServerTests(ServerFixture fx) => this.fx = fx;

        [Fact]
        public async Task SignInReadsMyInfo()
        {
            // A wrong password surfaces as a plain Exception carrying the server's message and
            // leaves the client signed out.
            var wrong = await Assert.ThrowsAsync<Exception>(() => fx.SignIn(ServerFixture.UserEmail, "Wrong1234"));
            Assert.Equal("The email or password is incorrect.", wrong.Message);
            Assert.False(ServiceApiBase.IsLoggedIn());

            await fx.SignIn();
            var me = await Api.GetCurrentUserInfoAsync();
            // The fixed user has id "u-user", opted in to marketing and has no catalog
            // subscription end date.
            Assert.Equal(("u-user", ServerFixture.UserEmail, true, null), (me.Id, me.Email, me.ShouldReceiveMarketingUpdates, me.CatalogSubscriptionEndDateUtc));
            // Signing in stores the user id in CrossSettings under ApplicationUserId.
            Assert.Equal("u-user", CrossSettings.Current.GetValueOrDefault("ApplicationUserId", ""));
            Assert.True((await new AuthenticationService().CheckForAccountAsync(ServerFixture.UserEmail)).AccountExists);
            await Api.ForgotPassword(ServerFixture.UserEmail);
            // The fixture records each reset request; Last() checks the one just made.
            Assert.Equal(ServerFixture.UserEmail, fx.Store.PasswordResets.Last());

            // Switching to a guest replaces the signed-in user, so the current user becomes the
            // guest account and no longer counts as registered.
            await Api.ContinueWithoutLogin();
            Assert.Equal(ServerFixture.GuestEmail, (await Api.GetCurrentUserInfoAsync()).Email);
            Assert.False(ServiceApi.RegisteredUser());
        }

        [Fact]
        public async Task ADroppedConnectionIsSentAgain()
        {
            var token = await fx.SignIn();
            using (var front = new FlakyFront(fx.Url))
            {
                // The configuration object is discarded; it is built only so the notifications
                // service sends its calls to the front's URL.
                new NotificationsConfiguration(front.Url);
                try { Assert.NotEmpty(await new NotificationService(token).GetAllAsync()); }
                finally { fx.Point(); }
                // Two connections for one call means the first attempt was dropped and the request
                // went out again.
                Assert.Equal(2, front.Connections);
            }
            using (var front = new FlakyFront(fx.Url))
            {
                // ServiceApi picks its server address up from this environment variable, so
                // setting it routes the next call through the front.
                Environment.SetEnvironmentVariable("FENVITRA_SERVER_URL", front.Url);
                try { await Api.RefreshTokenSuccess(token, token); }
                finally { fx.Point(); }
                Assert.Equal(2, front.Connections);
            }
            using (var front = new FlakyFront(fx.Url))
            {
                // The first eight hex digits of a new Guid keep the address unique across runs so
                // registration never hits an existing account.
                var email = "retry." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
                Environment.SetEnvironmentVariable("FENVITRA_SERVER_URL", front.Url);
                try { await Api.Register(email, "Re", "Try", ServerFixture.UserPassword, ServerFixture.UserPassword, false); }
                finally { fx.Point(); }
                // The account exists in the store after the retried request.
                Assert.NotNull(fx.Store.UserByEmail(email));
            }
        }

        [Fact]
        public async Task RegisterSignsInAndRefusesATakenEmail()
        {
            // SignInNewUser registers a fresh account, signs it in and returns its email; such
            // users are named "New" and opted out of marketing.
            var email = await fx.SignInNewUser();
            var me = await Api.GetCurrentUserInfoAsync();
            Assert.Equal((email, "New", false), (me.Email, me.FirstName, me.ShouldReceiveMarketingUpdates));

            var taken = await Assert.ThrowsAsync<WebException>(() => Api.Register(email, "A", "B", "Passw0rd!", "Passw0rd!", true, null));
            Assert.Equal("An account with this email already exists.", taken.Message);
            // Several problems are reported at once, joined by newlines in the order password
            // rule, confirmation mismatch, first name; a first name of one space counts as
            // missing.
            var invalid = await Assert.ThrowsAsync<WebException>(() => Api.Register("x@example.com", " ", "B", "short", "other", true, null));
            Assert.Equal(new[] { "The password must be at least 8 characters long and contain an upper-case letter, a lower-case letter and a digit.",
                "The password and the confirmation do not match.", "The first name is required." }, invalid.Message.Split('\n'));
        }

        [Fact]
        public async Task BulletGuideGroupsRifleApartFromHandgun()
        {
            await fx.SignIn();
            // Header entries carry Header and caliber entries carry a record instead, so one
            // string per row shows the whole grouped layout.
            string Row(BulletGuideListItem i) => i.Header ?? i.BulletGuideCaliberRecord.Name;
            // Calibers keep the server's order under the header, not alphabetical order.
            Assert.Equal(new[] { "Rifle Bullets", "30 Caliber (.308)", "22 Caliber (.224)" }, (await Api.GetGroupedBulletGuideSection("s-bg-rifle")).Select(Row));
            // The handgun section splits into two groups, plain and lead bullets, each under its
            // own header.
            Assert.Equal(new[] { "Handgun Bullets", "9mm (.355)", "45 Caliber (.451)", "Lead Handgun Bullets", "38 Caliber (.358) Lead" },
                (await Api.GetGroupedBulletGuideSection("s-bg-handgun")).Select(Row));
            var bullets = await Api.GetBulletGuideRecords("bg-30");
            Assert.Equal(new[] { 2, 4 }, bullets.Select(b => b.ShootingApplications.Count));
            // Shop links are built on the fixture's base URL.
            Assert.StartsWith(fx.Url + "/shop/", bullets[0].EcomUrl);
        }

        [Fact]
        public async Task ReloadingCalibersComeUnderTheirSectionNames()
        {
            await fx.SignIn();
            var list = await Api.GetGroupedReloadingDataCalibers("ed-2024");
            // Pairs each item with its index and keeps only the header items, which are the ones
            // with a SectionName.
            var headers = list.Select((item, i) => (item.SectionName, i)).Where(h => h.SectionName != null).ToList();
            // Headers at 0 and 15 with 24 items in all mean 14 rifle calibers at 1 to 14 and 8
            // handgun calibers at 16 to 23.
            Assert.Equal(new[] { ("Rifle Cartridges", 0), ("Handgun Cartridges", 15) }, headers);
            Assert.Equal(24, list.Count);
            // Every handgun entry carries its section and edition names and shows as not purchased
            // for the fixed user.
            Assert.All(list.Skip(16), i => Assert.Equal(("Handgun Cartridges", "2024 Edition", false), (i.CaliberMobileViewModel.SectionName, i.CaliberMobileViewModel.EditionName, i.CaliberMobileViewModel.Purchased)));
        }

        [Fact]
        public async Task NotesAreCreatedReadUpdatedAndDeleted()
        {
            // A fresh account starts with no notes, so Assert.Single below sees only the note
            // created here.
            await fx.SignInNewUser();
            await Api.SaveOrUpdateUserNote(new UserNoteViewModel { CaliberId = "c-308", TextEntry = "First" });
            var note = Assert.Single(await Api.GetAllUserNotes());
            // The server fills in the caliber name from CaliberId.
            Assert.Equal(("308 Winchester", "First"), (note.CaliberName, note.TextEntry));
            note.TextEntry = "Second";
            // Saving a note that already has an Id updates it in place; the list below still holds
            // a single note.
            await Api.SaveOrUpdateUserNote(note);
            Assert.Equal("Second", (await Api.GetUserNote(note.Id)).TextEntry);
            Assert.Single(await Api.GetUserNotesByCaliber("c-308"));
            Assert.Empty(await Api.GetUserNotesByCaliber("c-223"));
            // The caliber's note count reflects the saved note.
            Assert.Equal(1, (await Api.GetCaliber("c-308")).UserNotesCount);
            // Text of only whitespace is rejected with a plain Exception.
            var empty = await Assert.ThrowsAsync<Exception>(() => Api.SaveOrUpdateUserNote(new UserNoteViewModel { CaliberId = "c-308", TextEntry = " " }));
            Assert.Equal("The note is empty.", empty.Message);
            await Api.DeleteUserNote(note.Id);
            Assert.Empty(await Api.GetAllUserNotes());
        }

        [Fact]
        public async Task RangeLogsAreCreatedReadUpdatedAndDeleted()
        {
            await fx.SignInNewUser();
            await Api.SaveOrUpdateRangeLog(new RangeLogViewModel { CaliberId = "c-9mm", Title = "Indoor", TextEntry = "5 shots" });
            var log = Assert.Single(await Api.GetAllRangeLogs());
            // The server fills in the caliber name from CaliberId, as for notes.
            Assert.Equal(("9mm Luger", "Indoor"), (log.CaliberName, log.Title));
            log.Title = "Outdoor";
            await Api.SaveOrUpdateRangeLog(log);
            Assert.Equal(("Outdoor", "5 shots"), ((await Api.GetRangeLog(log.Id)).Title, log.TextEntry));
            Assert.Single(await Api.GetRangeLogsByCaliber("c-9mm"));
            // The caliber's range log count reflects the saved log.
            Assert.Equal(1, (await Api.GetCaliber("c-9mm")).RangeLogsCount);
            await Api.DeleteRangeLog(log.Id);
            Assert.Empty(await Api.GetAllRangeLogs());
            // After deletion, reading the log by id throws "Not found.".
            Assert.Equal("Not found.", (await Assert.ThrowsAsync<Exception>(() => Api.GetRangeLog(log.Id))).Message);
        }

        [Fact]
        public async Task FavoritesAreAddedAndRemoved()
        {
            await fx.SignInNewUser();
            await Api.SetFavoriteCaliber("c-9mm");
            Assert.Equal("c-9mm", Assert.Single(await Api.GetFavorites()).Id);
            // The caliber record reports the favorite flag as well as the favorites list.
            Assert.True((await Api.GetCaliber("c-9mm")).Favorite);
            await Api.RemoveFavoriteCaliber("c-9mm");
            Assert.Empty(await Api.GetFavorites());
        }

        [Fact]
        public async Task ErrataComeNewestFirst()
        {
            await fx.SignIn();
            // Errata come newest first, as the expected order of reasons shows.
            Assert.Equal(new[] { "COL corrected to 1.135.", "Varget 2800 fps charge removed.", "IMR 4064 start charge corrected." }, (await Api.GetErrata()).Select(e => e.Reason));
            // Filtering by caliber returns only that caliber's errata; Distinct reduces their
            // names to one.
            Assert.Equal(new[] { "308 Winchester" }, (await Api.GetErrataByCaliber("c-308")).Select(e => e.CaliberName).Distinct());
        }

        [Fact]
        public async Task NotificationsCarryIsReadAndRaiseNotificationsUpdated()
        {
            await fx.SignIn();
            var raised = new List<bool>();
            // Records the unread flag passed with each NotificationsUpdated event.
            EventHandler<bool> handler = (s, unread) => raised.Add(unread);
            ServiceApi.NotificationsUpdated += handler;
            try
            {
                var list = await Api.GetNotifications();
                Assert.Equal(new[] { ("New data", false), ("Welcome", false) }, list.Select(n => (n.Title, n.IsRead)));
                // Metadata links are rewritten onto the fixture's base URL.
                Assert.Equal(fx.Url + "/files/65cm.pdf", list[0].MetaData["url"]);
                await Api.MarkNotificationsRead();
                Assert.All(await Api.GetNotifications(), n => Assert.True(n.IsRead));
                // Across the two reads and the mark-read, exactly two events arrive: first
                // reporting unread items, then none.
                Assert.Equal(new[] { true, false }, raised);
            }
            finally
            {
                // The event is static, so the handler is removed even when an assertion fails.
                ServiceApi.NotificationsUpdated -= handler;
            }
        }

        [Fact]
        public async Task UnknownTokenRaisesUnauthorized()
        {
            await fx.SignIn();
            // Replaces the stored access token with one the server does not know.
            Brivira.Shared.Helpers.Settings.AccessToken = "not-a-token";
            var raised = 0;
            EventHandler handler = (s, e) => raised++;
            ServiceApiBase.Unauthorized += handler;
            try
            {
                // A ServiceApi call with the unknown token throws and raises Unauthorized once.
                await Assert.ThrowsAsync<Exception>(() => Api.GetFavorites());
                Assert.Equal(1, raised);
                // The SDK's UserService reports the same denial through
                // MelvalioException.HumanReadableMessage.
                Assert.Equal("Authorization has been denied for this request.", (await Assert.ThrowsAsync<MelvalioException>(() => new UserService().GetMyInfoAsync())).HumanReadableMessage);
            }
            finally
            {
                // Unauthorized is static, so the handler is removed even when an assertion fails.
                ServiceApiBase.Unauthorized -= handler;
            }
        }

        [Fact]
        public async Task CheckoutUrlsCarryTypeIdsAndToken()
        {
            var token = await fx.SignIn();
            var edition = ServiceApi.GetCheckoutURL(ProductType.Edition, "ed-2024", isEdition: true);
            // The query holds type, then the id, then the caller's access token.
            Assert.Equal(fx.Url + "/store/checkout?type=Edition&editionId=ed-2024&token=" + token, edition);
            // Arguments are type Slc, an empty caliber id, isEdition false and isQrCode true; the
            // empty id still appears as "caliberId=" and the bool is written as "True".
            Assert.Equal(fx.Url + "/store/checkout?type=Slc&caliberId=&isQrCode=True&token=" + token, ServiceApi.GetCheckoutURL(ProductType.Slc, "", false, true));
            // The ids are joined with ", " and escaped, giving %2C%20 between them.
            Assert.Equal(fx.Url + "/store/checkout?type=Points&caliberIds=c-308%2C%20c-223&token=" + token, ServiceApi.GetCheckoutURLMulti(new List<string> { "c-308", "c-223" }));
            // The fixture serves the checkout page, and it echoes the edition id it received.
            Assert.Contains("editionId = ed-2024", await new HttpClient().GetStringAsync(edition));
        }

        [Fact]
        public async Task NotificationServiceCallsUseTheTokenHook()
        {
            var token = await fx.SignIn("new@example.com");
            var hookCalls = 0;
            // The hook runs before each notifications call and returns the valid token, which is
            // sent in place of the service's own token.
            new NotificationsConfiguration(fx.Url).RegisterEvents(new NotificationServiceEvents { ApiCallStarting = () => { hookCalls++; return Task.FromResult(token); } });
            try
            {
                var service = new NotificationService("stale-token");
                var mine = Assert.Single(await service.GetAllAsync());
                Assert.Equal(("Your account", "MyProfile"), ((await service.GetAsync(mine.Id)).Title, mine.UserMetaData["screen"]));
                var system = Assert.Single(await service.GetAllSystemAsync());
                Assert.Equal("Maintenance", (await service.GetSystemAsync(system.Id)).Title);
                Assert.Equal(1, (await service.UnReadCountAsync()).UnreadCount);
                await service.MarkAsReadAsync(mine.Id);
                Assert.Equal(0, (await service.UnReadCountAsync()).UnreadCount);
                await service.DismissAsync(mine.Id);
                Assert.Empty(await service.GetAllAsync());
                // Nine calls above and nine hook runs: two GetAllAsync, GetAsync,
                // GetAllSystemAsync, GetSystemAsync, two UnReadCountAsync, MarkAsReadAsync and
                // DismissAsync.
                Assert.Equal(9, hookCalls);
            }
            finally
            {
                // Registering empty events removes the hook so later tests use their own tokens.
                new NotificationsConfiguration(fx.Url).RegisterEvents(new NotificationServiceEvents());
            }
            // With no hook, the stale token is sent as is and the server refuses it.
            Assert.Equal("Unauthorized", (await Assert.ThrowsAsync<NotificationException>(() => new NotificationService("stale-token").GetAllAsync())).HumanReadableMessage);
        }

        [Fact]
        public async Task PointsProfileAndInAppCalls()
        {
            var email = await fx.SignInNewUser();
            // A point cannot be added without a verified purchase behind it, and the history below
            // shows nothing was granted.
            Assert.Equal("No verified purchase backs this point.", (await Assert.ThrowsAsync<Exception>(() => Api.AddPointAsync())).Message);
            Assert.Empty(await new RewardPointsService().GetHistoryAsync());
            var me = await Api.GetCurrentUserInfoAsync();
            await Api.UpdateProfileAsync(new UserViewModel { Id = me.Id, FirstName = "Renamed", LastName = "User", Email = email, IsActive = true, ShouldReceiveMarketingUpdates = true });
            me = await Api.GetCurrentUserInfoAsync();
            Assert.Equal(("Renamed", true), (me.FirstName, me.ShouldReceiveMarketingUpdates));

            // A subscription date cannot be set without a verified in-app purchase, and the check
            // below stays false.
            var inApp = await Assert.ThrowsAsync<Exception>(() => Api.UpdateInAppSubscriptionAsync(DateTime.UtcNow.AddYears(1)));
            Assert.Equal("No verified in-app purchase backs this subscription date.", inApp.Message);
            Assert.False(await Api.CheckSubscriptionAsync());
            // An empty receipt fails verification.
            Assert.Equal("The receipt could not be verified.", (await Assert.ThrowsAsync<Exception>(() => Api.VerifyApplePurchaseAsync(new AppleReceipt()))).Message);
        }

        [Fact]
        public async Task CodesErratumAndMergedPurchases()
        {
            await fx.SignInNewUser();
            // Codes match regardless of case and come back in upper case.
            Assert.Equal("SLC-2024", (await Api.ValidateCodeAsync(new CodeRedemptionViewModel { Code = "slc-2024" })).Code);
            Assert.Equal("This code is not valid.", (await Assert.ThrowsAsync<Exception>(() => Api.ValidateCodeAsync(new CodeRedemptionViewModel { Code = "nope" }))).Message);
            var erratum = await Api.GetErratum("er-2");
            Assert.Equal(("9mm Luger", "COL corrected to 1.135."), (erratum.CaliberName, erratum.Reason));

            // The purchase is granted to the guest account; merging moves it to the signed-in new
            // user, who then owns only that caliber.
            fx.Store.GrantPurchase(ServerFixture.GuestEmail, "c-45acp");
            await Api.MergeAnonymousPurchases("u-guest");
            Assert.Equal("c-45acp", Assert.Single(await Api.GetPurchasedCalibers()).Id);
            // "u-user" is a registered account, so merging from it is refused.
            Assert.Equal("No anonymous account has this id.", (await Assert.ThrowsAsync<Exception>(() => Api.MergeAnonymousPurchases("u-user"))).Message);
        }

        [Fact]
        public async Task RefreshTokenSuccessRetiresTheOldToken()
        {
            var oldToken = await fx.SignIn();
            // Two sign-ins give the same account two tokens.
            var newToken = await fx.SignIn();
            await Api.RefreshTokenSuccess(newToken, oldToken);
            // The old token was retired by the first refresh, so a second refresh with it fails.
            Assert.Equal("The old token is not known for this account.", (await Assert.ThrowsAsync<WebException>(() => Api.RefreshTokenSuccess(newToken, oldToken))).Message);
            // The retired token is no longer accepted as the access token.
            Assert.Equal("The access token is not valid.", (await Assert.ThrowsAsync<WebException>(() => Api.RefreshTokenSuccess(oldToken, newToken))).Message);
        }

        [Fact]
        public async Task LoadDataNeedsThePurchaseOrASubscription()
        {
            var email = await fx.SignInNewUser();
            // The grain list stays open without a purchase; only the load data under a grain is
            // gated.
            Assert.Equal(2, (await Api.GetGrains("c-308")).Count);
            Assert.Equal("Purchase this caliber or subscribe to see its load data.", (await Assert.ThrowsAsync<Exception>(() => Api.GetGrainBullets("g-308-150"))).Message);

            fx.Store.GrantPurchase(email, "c-308");
            Assert.Equal(2, (await Api.GetGrainBullets("g-308-150")).Count);
            Assert.Equal(new[] { 2500m, 2600m, 2700m, 2800m }, (await Api.GetVelocityTable("g-308-150")).Velocities);
            // A grain can have an empty velocity table.
            Assert.Empty((await Api.GetVelocityTable("g-308-168")).Velocities);
            // c-308-match shows as purchased although only c-308 was granted.
            Assert.True((await Api.GetCaliber("c-308-match")).Purchased);
            // The handgun grain is still gated, since the purchase covers 308 only.
            await Assert.ThrowsAsync<Exception>(() => Api.GetVelocityTable("g-9mm-115"));

            // A subscription opens load data for calibers that were never bought.
            fx.Store.GrantSubscription(email, DateTime.UtcNow.AddDays(30));
            Assert.Single((await Api.GetVelocityTable("g-9mm-115")).Entries);
            Assert.True((await Api.GetCurrentUserInfoAsync()).ActiveSubscriptionForCatalog);
            await Api.CancelSubscriptionAsync(email);
            var me = await Api.GetCurrentUserInfoAsync();
            // After cancelling, the user record no longer shows an active catalog subscription
            // while CheckSubscriptionAsync still reports true.
            Assert.Equal((false, true), (me.ActiveSubscriptionForCatalog, await Api.CheckSubscriptionAsync()));
        }

        [Fact]
        public async Task PointsBuyACaliberAndTwentyUnlockTheEdition()
        {
            var email = await fx.SignInNewUser();
            Assert.Equal("You do not have enough points for this caliber.", (await Assert.ThrowsAsync<Exception>(() => Api.SetPurchasedCaliber("c-9mm"))).Message);
            // 300 points is exactly the price of c-9mm, so the balance below drops to 0.
            fx.Store.GrantPoints(email, 300);
            await Api.SetPurchasedCaliber("c-9mm");
            Assert.Equal(0, (await new RewardPointsService().GetCurrentAvailableAsync()).Points);
            // History lists the newest entry first: the -300 spend, then the 300 grant.
            Assert.Equal(new[] { -300, 300 }, (await new RewardPointsService().GetHistoryAsync()).Select(h => h.Points));
            Assert.Equal(1, await Api.GetPurchasedCaliberCount("ed-2024"));
            // One purchased caliber is not enough to unlock the edition.
            await Assert.ThrowsAsync<Exception>(() => Api.UnlockEdition("ed-2024"));

            // Excluding c-9mm and taking 19 others brings the owned count to 20 distinct calibers
            // of the edition.
            fx.Store.GrantPurchase(email, (await Api.GetAllCalibers("ed-2024")).Select(c => c.Id).Where(id => id != "c-9mm").Take(19).ToArray());
            Assert.Equal(20, await Api.GetPurchasedCaliberCount("ed-2024"));
            // Owning 20 calibers does not by itself mark the edition owned; UnlockEdition must be
            // called.
            Assert.False(await Api.IsEditionOwned("ed-2024"));
            await Api.UnlockEdition("ed-2024");
            Assert.True(await Api.IsEditionOwned("ed-2024"));
            // After unlocking, every caliber in the handgun section shows as purchased.
            Assert.All(await Api.GetCaliberRecords("s-handgun"), c => Assert.True(c.Purchased));
            Assert.Equal((EditionStatus.Active, EditionStatus.Retired), (await Api.GetEditionStatusAsync("ed-2024"), await Api.GetEditionStatusAsync("ed-2019")));
        }

        [Fact]
        public async Task AddressCheckReportsMissingFieldsAndFixesTheRest()
        {
            var email = await fx.SignInNewUser();
            var me = await Api.GetCurrentUserInfoAsync();
            var users = new UserService();
            var addresses = new AddressService();
            // A new user has no ecom customer yet, so the lookup returns null rather than
            // throwing.
            Assert.Null(await users.GetEcomCustomerAsync(me.Id));
            var customer = await users.CreateEcomCustomerAsync(new MelvalioSsoUser { Id = me.Id, Email = email, FirstName = "New", LastName = "User", ClientId = ServiceApiBase.ClientId });
            Assert.Equal(customer.Id, (await users.GetEcomCustomerAsync(me.Id)).Id);

            var bad = await addresses.ValidateWithFedExAsync(new AddressViewModel { City = "Austin", StateProvinceName = "zz", Zip = "123" });
            // All problems are listed together, in the order street, state, ZIP.
            Assert.Equal(new[] { "The street address is missing.", "The state is not known.", "The ZIP code is not valid." }, bad.Errors);
            // Input has extra spaces in the street, a lower-case state and a nine-digit ZIP
            // without a hyphen.
            var entered = new AddressViewModel { CustomerId = customer.Id, FirstName = "New", LastName = "User", Address1 = " 1  Main St", City = "Austin",
                StateProvinceId = 3, StateProvinceName = "tx", Zip = "787011234", CountryId = 1, PhoneNumber = "512-555-0100" };
            var check = await addresses.ValidateWithFedExAsync(entered);
            // The fixed address trims and collapses the spaces, upper-cases the state, writes the
            // ZIP as 5+4 with a hyphen and fills in the country name.
            Assert.Equal((true, "1 Main St", "TX", "78701-1234", "United States"),
                (check.AddressWasFixed, check.FixedAddress.Address1, check.FixedAddress.State, check.FixedAddress.ZipCode, check.FixedAddress.Country));

            // The address as entered is saved, and the server returns state and country names for
            // it.
            var saved = await addresses.AddUpdateAddressAsync(entered);
            Assert.Equal(("TX", "United States"), (saved.StateProvinceName, saved.CountryName));
            Assert.Equal(saved.Id, Assert.Single(await addresses.GetAddressesAsync(customer.Id)).Id);
            // Customer 101 belongs to another user, so listing its addresses is refused.
            Assert.Equal("This customer is not yours.", (await Assert.ThrowsAsync<MelvalioException>(() => addresses.GetAddressesAsync(101))).HumanReadableMessage);
        }
    }
}
