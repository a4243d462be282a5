/*
 * Exercises purchase flows against the shared fake server: buying a caliber with points,
 * multi-select checkout, edition and subscription links, QR code redemption, and the My Account
 * points, history, cartridges and subscription screens. Main signs up a fresh user, lets the test
 * grant points, purchases or a subscription in the store, and then opens Main, so every test has
 * its own account. Results are checked in the returned screen dump, including any URL the app
 * opened, and in the user's record on the server.
 */
using System;
using Tests.Support;
using Xunit;

namespace Tests.App
{
    /// <summary>Issue 10: buying a caliber, multi-select checkout, edition/subscription, QR codes, points, history, cartridges, subscription.</summary>
    public class PurchaseTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// Error text shown when a subscriber scans a promotion code, on both the purchase and home
        /// screens.
        /// </summary>
        const string Promotion = "This promotion is only available for users without a current active subscription.";
        readonly ServerFixture server;

        public PurchaseTests(ServerFixture server) => this.server = server;

        /// <summary>A fresh unpaid account on Main; grant runs before the app signs in.</summary>
        AppSession Main(out string email, Action<string> grant = null)
        {
            // Blocks on the sign-up task, and GetResult rethrows a failure directly instead of
            // wrapping it.
            email = server.SignInNewUser().GetAwaiter().GetResult();
            // Runs before AppSession is created, so the app's first load already sees the granted
            // state.
            grant?.Invoke(email);
            var app = new AppSession(server);
            app.OpenMain(email);
            return app;
        }

        /// <summary>The user's path: 308 Winchester's overview, then Select Weight without a purchase.</summary>
        static string OpenPurchase(AppSession app) => app.Run("start fenvitra://caliber?caliberId=c-308", "click rlSelectWeight");

        [Fact]
        public void PointsBuyTheCaliberOnTheServer()
        {
            // 500 points match the 500-point price shown beside 4.99, so the cartridge row offers
            // Use Points.
            using var app = Main(out var email, e => server.Store.GrantPoints(e, 500));
            var screen = OpenPurchase(app);
            Assert.StartsWith("activity: PurchaseActivity", screen);
            Assert.Contains("lblCaliberName TextView \"308 Winchester Reloading Data\"", screen);
            Assert.Contains("lblCaliberEdition TextView \"2024 Edition Cartridge\"", screen);
            Assert.Contains("4.99 / 500\"", screen);
            Assert.Contains("lblEditionName TextView \"The Complete 2024 Edition\"", screen);
            Assert.Contains("29.99 / year\"", screen);
            Assert.Contains("lblMyPoints TextView \"500\"", screen);
            Assert.Contains("lblGetUsePoints TextView \"Use Points\"", screen);

            // Using points returns to Main, and the server records c-308 as bought and spends all
            // 500 points.
            Assert.StartsWith("activity: MainActivity", app.Run("click llPurchaseCartridge"));
            var user = server.Store.UserByEmail(email);
            Assert.Contains("c-308", user.Purchased);
            Assert.Equal(0, user.Points);
        }

        [Fact]
        public void TooFewPointsOrNoneKnownLeadToTheCheckout()
        {
            // 100 points are short of 500, so the row reads Buy Now and leads to multi-select
            // without buying anything.
            using var app = Main(out var email, e => server.Store.GrantPoints(e, 100));
            Assert.Contains("lblGetUsePoints TextView \"Buy Now\"", OpenPurchase(app));
            Assert.StartsWith("activity: MultiSelectActivity", app.Run("click llPurchaseCartridge"));
            Assert.Empty(server.Store.UserByEmail(email).Purchased);

            // The points request fails: the option still leads to the checkout.
            Assert.StartsWith("activity: MultiSelectActivity",
                app.RunWhileDown("/melvalio/api/reward-points/current", "back", "back", "click rlSelectWeight", "dialog Ok", "click llPurchaseCartridge"));
        }

        [Fact]
        public void MultiSelectChecksOutTheSelection()
        {
            using var app = Main(out _);
            Assert.Contains("lblGetUsePoints TextView \"Buy Now\"", OpenPurchase(app));
            var screen = app.Run("click llPurchaseCartridge");
            Assert.StartsWith("activity: MultiSelectActivity", screen);
            // The caliber being bought starts selected at row 0 with a count of 1, and the
            // calibers below are grouped under section headers.
            Assert.Contains("[0] txtTitle=\"308 Winchester\"", screen);
            Assert.Contains("lblPurchased TextView \"You have purchased no cartridges yet\"", screen);
            Assert.Contains("lblSelectedCount TextView \"1\"", screen);
            Assert.Contains("[1] lblSection=\"Rifle Cartridges\"", screen);
            Assert.Contains("[3] txtTitle=\"223 Remington\"", screen);

            // Selecting 223 Remington raises the count to 2 and the total to 9.98, twice the 4.99
            // price, and moves it up to row 1.
            screen = app.Run("row lvMultiItems 3");
            Assert.Contains("lblSelectedCount TextView \"2\"", screen);
            Assert.Contains("9.98 Total\"", screen);
            Assert.Contains("[1] txtTitle=\"223 Remington\"", screen);

            // Show Selected narrows the list and changes its label to Show All. Toggling back and
            // then searching 9mm filters the full list instead.
            screen = app.Run("click llShowSelected");
            Assert.Contains("lblShowSelected TextView \"Show All\"", screen);
            Assert.Contains("lvMultiItems ListView rows=4", screen);
            screen = app.Run("click llShowSelected", "type txtSearch 9mm");
            Assert.Contains("lblShowSelected TextView \"Show Selected\"", screen);
            Assert.Contains("lvMultiItems ListView rows=3", screen);
            Assert.Contains("[2] txtTitle=\"9mm Luger\"", screen);

            // Checkout returns to Main and opens the store URL with the selected ids joined by a
            // comma and a space, encoded as %2C%20.
            screen = app.Run("click rlCheckout");
            Assert.StartsWith("activity: MainActivity", screen);
            Assert.Contains("url: " + server.Url + "/store/checkout?type=Points&caliberIds=c-308%2C%20c-223&token=", screen);
        }

        [Fact]
        public void ReachingTwentyCalibersPromptsCheckout()
        {
            // Eighteen owned calibers leave the unlock label two short. Selecting 223 at row 3
            // brings up the checkout prompt, and Checkout sends both selected ids.
            using var app = Main(out _, e => server.Store.GrantPurchase(e, "c-270", "c-30-06", "c-300wm", "c-65cm", "c-375hh", "c-22250", "c-257r",
                "c-7mm08", "c-3030", "c-45-70", "c-9mm", "c-45acp", "c-40sw", "c-357", "c-38spl", "c-44mag", "c-10mm", "c-380"));
            OpenPurchase(app);
            var screen = app.Run("click llPurchaseCartridge");
            Assert.Contains("lblUnlock TextView \"You are 2 away from unlocking this edition", screen);

            screen = app.Run("row lvMultiItems 3");
            Assert.Contains("message=\"You have selected enough to unlock this edition. Proceed to checkout?\" buttons=[Checkout],[Cancel]", screen);
            Assert.Contains("caliberIds=c-308%2C%20c-223&", app.Run("dialog Checkout"));

            // Opened for no caliber, nothing starts out selected.
            Assert.Contains("lblSelectedCount TextView \"0\"", app.Run("start MultiSelectActivity PointPrice=4.99"));
        }

        [Fact]
        public void NineteenOwnedPromptsOnOpeningAndATapKeepsTheSearch()
        {
            // With nineteen owned, the unlock prompt appears as soon as multi-select opens, before
            // any tap.
            using var app = Main(out _, e => server.Store.GrantPurchase(e, "c-243", "c-270", "c-30-06", "c-300wm", "c-65cm", "c-375hh", "c-22250",
                "c-257r", "c-7mm08", "c-3030", "c-45-70", "c-9mm", "c-45acp", "c-40sw", "c-357", "c-38spl", "c-44mag", "c-10mm", "c-380"));
            OpenPurchase(app);
            Assert.Contains("message=\"You have selected enough to unlock this edition.", app.Run("click llPurchaseCartridge"));
            // After Cancel, searching "2" and tapping row 1 selects a second caliber while the
            // filtered 7-row list stays in place.
            var screen = app.Run("dialog Cancel", "type txtSearch 2", "row lvMultiItems 1");
            Assert.Contains("lblSelectedCount TextView \"2\"", screen);
            Assert.Contains("lvMultiItems ListView rows=7", screen);
        }

        [Fact]
        public void EditionAndSubscriptionRowsOpenTheirStoreUrls()
        {
            using var app = Main(out _);
            OpenPurchase(app);
            // The edition row opens the ed-2024 checkout and returns to Main.
            var screen = app.Run("click llPurchaseEdition");
            Assert.StartsWith("activity: MainActivity", screen);
            Assert.Contains("/store/checkout?type=Edition&editionId=ed-2024&token=", screen);

            app.Run("click rlSelectWeight");
            // Back on the selection screen, Subscribe opens a subscription checkout with an empty
            // caliber id.
            Assert.Contains("/store/checkout?type=Subscription&caliberId=&token=", app.Run("click llSubscribe"));
        }

        [Fact]
        public void QrCodeFromHomeIsRedeemed()
        {
            using var app = Main(out var email);
            // The scan command supplies the code that the following scanner button reads. From
            // Home the code is redeemed on the server and an Slc checkout flagged as a QR code
            // opens.
            var screen = app.Run("scan SLC-2024", "click btnQrScan");
            Assert.Contains("url: " + server.Url + "/store/checkout?type=Slc&caliberId=&isQrCode=True&token=", screen);
            Assert.Contains("SLC-2024", server.Store.UserByEmail(email).RedeemedCodes);
        }

        [Fact]
        public void QrCodeFromPurchaseIsRedeemed()
        {
            using var app = Main(out var email);
            OpenPurchase(app);
            // From the purchase screen the same code leads to a Subscription checkout instead.
            var screen = app.Run("scan SLC-2024", "click btnScanQr");
            Assert.Contains("/store/checkout?type=Subscription&caliberId=&isQrCode=True&token=", screen);
            Assert.Contains("SLC-2024", server.Store.UserByEmail(email).RedeemedCodes);
        }

        [Fact]
        public void SubscribersQrCodeIsRefusedOnPurchaseAndHome()
        {
            using var app = Main(out var email);
            OpenPurchase(app);
            // The subscription is granted after the purchase screen is already open, so the
            // refusal reflects the account at the moment of scanning.
            server.Store.GrantSubscription(email, DateTime.UtcNow.AddDays(30));
            var screen = app.Run("scan SLC-2024", "click btnScanQr");
            Assert.Contains("title=\"Error\" message=\"" + Promotion + "\"", screen);

            // Home refuses the code the same way: no checkout URL opens and nothing is redeemed.
            screen = app.Run("dialog OK", "back", "click btnHome", "scan SLC-2024", "click btnQrScan");
            Assert.Contains("fragments: MenuFragment HomeFragment", screen);
            Assert.Contains("title=\"Error\" message=\"" + Promotion + "\"", screen);
            Assert.DoesNotContain("url:", screen);
            Assert.Empty(server.Store.UserByEmail(email).RedeemedCodes);
        }

        /// <summary>
        /// Reaches a My Account row through More and then taps the named row.
        /// </summary>
        static string MyAccount(AppSession app, string row) => app.Run("click btnMore", "click llMyAccount", "click " + row);

        [Fact]
        public void PointsShowAndGetMoreOpensTheProductStore()
        {
            using var app = Main(out _, e => server.Store.GrantPoints(e, 250));
            var screen = MyAccount(app, "rlMelvalioPoints");
            Assert.Contains("lblMyPoints TextView \"250\"", screen);
            // Get More Points opens a Product checkout.
            Assert.Contains("/store/checkout?type=Product&caliberId=&token=", app.Run("click rlGetMorePoints"));
        }

        [Fact]
        public void PurchaseHistoryListsNewestFirst()
        {
            using var app = Main(out _, e =>
            {
                server.Store.GrantPoints(e, 100);
                // The pause gives the two grants distinct times, so newest-first order is fixed
                // and 250 must come before 100.
                System.Threading.Thread.Sleep(20);
                server.Store.GrantPoints(e, 250);
            });
            var screen = MyAccount(app, "rlPurchaseHistory");
            // Expected dates use the machine's local short date pattern, and both grants fall on
            // today.
            var today = DateTime.UtcNow.ToLocalTime().ToShortDateString();
            Assert.Contains($"[0] lblDate=\"{today}\" | lblPoints=\"250\"", screen);
            Assert.Contains($"[1] lblDate=\"{today}\" | lblPoints=\"100\"", screen);
        }

        [Fact]
        public void MyCartridgesOpensThePurchasedCaliber()
        {
            using var app = Main(out _, e => server.Store.GrantPurchase(e, "c-9mm"));
            // The one granted caliber is the only row, and tapping it opens that caliber's
            // overview in Main.
            var screen = MyAccount(app, "rlMyCartridges");
            Assert.Contains("lvMyCartridges ListView rows=1", screen);
            Assert.Contains("[0] lblCaliberName=\"9mm Luger\" | lblCaliberEdition=\"2024 Edition\"", screen);

            screen = app.Run("row lvMyCartridges 0");
            Assert.Contains("fragments: MenuFragment ReloadingOverviewFragment", screen);
            Assert.Contains("lblCaliberName TextView \"9mm Luger\"", screen);
        }

        [Fact]
        public void SubscriptionIsCancelledOnTheServer()
        {
            using var app = Main(out var email, e => server.Store.GrantSubscription(e, new DateTime(2030, 3, 5, 12, 0, 0, DateTimeKind.Utc)));
            var screen = MyAccount(app, "rlSubscription");
            // The end date is expected in local time as "MMMM dd, yyyy", which at UTC reads "March
            // 05, 2030". Computing it the same way keeps the check valid in any time zone.
            Assert.Contains("lblSubscriptionEndDate TextView \"" + new DateTime(2030, 3, 5, 12, 0, 0, DateTimeKind.Utc).ToLocalTime().ToString("MMMM dd, yyyy") + "\"", screen);

            Assert.Contains("title=\"Cancel Subscription\"", app.Run("click btnCancelSubscription"));
            // Confirming cancels on the server, which sets SubscriptionRenews to false.
            screen = app.Run("dialog Confirm Cancellation");
            Assert.Contains("title=\"Success\" message=\"Your subscription has been successfully canceled and will not renew.\"", screen);
            Assert.False(server.Store.UserByEmail(email).SubscriptionRenews);
        }

        [Fact]
        public void CancelIsHiddenWithoutSubscription()
        {
            using var app = Main(out _);
            var screen = MyAccount(app, "rlSubscription");
            // Without a subscription the screen still opens, hides the cancel button and shows no
            // error.
            Assert.StartsWith("activity: SubscriptionActivity", screen);
            Assert.Contains("btnCancelSubscription Button \"Cancel Subscription\" gone", screen);
            Assert.DoesNotContain("error:", screen);
        }
    }
}
