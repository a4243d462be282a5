/*
 * Drives the caliber overview end to end: each test opens an AppSession against the shared
 * ServerFixture, sends it text commands, and asserts on the screen dump it returns. Most tests
 * sign in a fresh account through NewUser. They seed server state through server.Store (notes,
 * range logs, purchases, subscriptions) and then open a caliber with the custom-scheme start link.
 * Line builds the exact one-view form the dump prints. Star and ShowWhen read what a single dump
 * can't give: the star's image resource, and rows that only arrive after a delay. xUnit shares one
 * fixture and store across the class, so a fresh account per test keeps each test's data apart.
 */
using System;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Widget;
using Tests.Support;
using Xunit;
using R = FenviTra.Android.Resource;

namespace Tests.App
{
    /// <summary>Issue [H]: caliber overview, favorites, bullet weights and load data, opened by the fenvitra: link.</summary>
    public class CaliberTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// Command prefix for the start link. The caliber id is appended, so Link + "c-308" starts
        /// the app on the 308 overview.
        /// </summary>
        const string Link = "start fenvitra://open?caliberId=";
        readonly ServerFixture server;

        /// <summary>
        /// xUnit hands every test in this class the same ServerFixture instance.
        /// </summary>
        public CaliberTests(ServerFixture server) => this.server = server;

        /// <summary>A fresh unpaid account signed in on the Main screen.</summary>
        string NewUser(AppSession app)
        {
            // SignInNewUser is asynchronous. Blocking on it with GetAwaiter().GetResult() keeps
            // this helper synchronous and rethrows the original exception rather than an
            // AggregateException.
            var email = server.SignInNewUser().GetAwaiter().GetResult();
            app.OpenMain(email);
            return email;
        }

        /// <summary>
        /// For example, Line("lblEdition", "TextView", "2024 Edition") yields lblEdition TextView
        /// "2024 Edition", which is then matched as a substring of a dump.
        /// </summary>
        static string Line(string id, string type, string text) => id + " " + type + " \"" + text + "\"";

        /// <summary>
        /// Reads which drawable the favorite button currently shows, so tests can compare it with
        /// star_on or star_off; the text dump does not expose the image.
        /// </summary>
        static int Star(AppSession app) => Device.Invoke(() => Device.CurrentActivity.FindViewById<ImageButton>(R.Id.btnMyFavorite).ImageResource);

        // The bullet-weights modal pauses before its call (ServiceApi(true)); the screen settles before the rows come.
        static string ShowWhen(AppSession app, string text)
        {
            // Polls the host screen up to 50 times at 100 ms, about five seconds in all, until
            // text appears. On timeout it still returns the "show" dump, so the caller's assert
            // fails against the real screen.
            for (var i = 0; i < 50 && !app.Host.Screen().Contains(text); i++) Thread.Sleep(100);
            return app.Run("show");
        }

        [Fact]
        public void OverviewShowsSpecsBadgesErrataAndFollowsFooterLink()
        {
            using var app = new AppSession(server);
            var email = NewUser(app);
            var user = server.Store.UserByEmail(email);
            // One seeded note and one seeded range log for c-308 give the badge count "1" checked
            // later on the 308 Winchester overview.
            server.Store.SaveNote(user, new FenviTra.Poco.Models.UserNoteViewModel { CaliberId = "c-308", TextEntry = "Good groups" }, true);
            server.Store.SaveRangeLog(user, new FenviTra.Poco.Models.RangeLogViewModel { CaliberId = "c-308", Title = "Day 1" }, true);

            // The match caliber shows a single gun, no errata button, and a footer note that names
            // its parent caliber.
            var match = app.Run(Link + "c-308-match");
            Assert.Contains(Line("lblGunName", "TextView", "Tikka T3"), match);
            Assert.Contains("llSecondGun LinearLayout gone", match);
            Assert.Contains(Line("lblFooterNote", "TextView", "Load data: see 308 Winchester."), match);
            Assert.Contains("btnErrata ImageButton gone", match);

            // Following the footer note lands on 308 Winchester, which adds the second gun and
            // primer rows, edition details, errata and the two badges.
            var screen = app.Run("click lblFooterNote");
            Assert.Contains(Line("lblCaliberName", "TextView", "308 Winchester"), screen);
            Assert.Contains(Line("lblGunName2", "TextView", "Savage 10 (165-220)"), screen);
            Assert.Contains(Line("lblPrimer2", "TextView", "Federal 210 (165-220)"), screen);
            Assert.Contains(Line("lblEdition", "TextView", "2024 Edition"), screen);
            Assert.Contains(Line("lblSection", "TextView", "Rifle Cartridges"), screen);
            Assert.Contains(Line("lblUpdated", "TextView", "Last Updated on 02/10/2024"), screen);
            Assert.DoesNotContain("btnErrata ImageButton gone", screen);
            Assert.Contains(Line("lblMyNotesBadge", "TextView", "1"), screen);
            Assert.Contains(Line("lblRangeLogBadge", "TextView", "1"), screen);
            // The flow must have left nothing in Device.Errors.
            Assert.Empty(Device.Errors);
        }

        [Fact]
        public void TwentyPurchasedCalibersUnlockTheEdition()
        {
            using var app = new AppSession(server);
            var email = NewUser(app);
            // Takes every 2024-edition caliber except ids beginning with "c-308". Granting them
            // all lets the next caliber opened unlock the whole edition.
            var twenty = server.Store.Calibers.Where(c => c.EditionId == "ed-2024" && !c.Id.StartsWith("c-308")).Select(c => c.Id).ToArray();
            server.Store.GrantPurchase(email, twenty);

            var screen = app.Run(Link + "c-9mm");
            // Opening any caliber after the grant shows a dialog with btnOk, and the store now
            // lists ed-2024 among the user's OwnedEditions.
            Assert.Contains("btnOk Button", screen);
            Assert.Contains("ed-2024", server.Store.UserByEmail(email).OwnedEditions);
            Assert.DoesNotContain("dialog:", app.Run("click btnOk"));
        }

        [Fact]
        public void StarAddsAndRemovesTheFavoriteAndFavoritesOpenTheOverview()
        {
            using var app = new AppSession(server);
            var email = NewUser(app);
            // favorites is the collection held by the store's user row. Later asserts read it
            // again without refetching and see what the app changed.
            var favorites = server.Store.UserByEmail(email).Favorites;
            app.Run(Link + "c-308", "click btnMyFavorite");
            Assert.Contains("c-308", favorites);
            Assert.Equal(R.Drawable.star_on, Star(app));

            var list = app.Run("click btnFavorites");
            Assert.Contains("[0] tbvName=\"308 Winchester\" | tbvEdition=\"2024 Edition\"", list);
            // Tapping a favorites row returns to the overview fragment for that caliber.
            Assert.Contains("fragments: MenuFragment ReloadingOverviewFragment", app.Run("row lvFavorites 0"));

            app.Run("click btnMyFavorite");
            Assert.Empty(favorites);
            Assert.Equal(R.Drawable.star_off, Star(app));
            Assert.Contains("No Favorites Yet.", app.Run("click btnFavorites"));

            // A failed request brings the star back for another try.
            Assert.Contains("btnMyFavorite ImageButton\n", app.RunWhileDown("/api/Calibers/FavoriteAdd", Link + "c-308", "click btnMyFavorite", "dialog Ok").Replace("\r", ""));
            // The failed add also left the store untouched.
            Assert.Empty(favorites);
        }

        [Fact]
        public void GuestGetsSignInPromptsAndTheFavoritesWarning()
        {
            using var app = new AppSession(server);
            // Starts without signing in; btnContinue proceeds as a guest and the first edition is
            // picked.
            app.Start();
            app.Run("click btnContinue", "row lvEditions 0", Link + "c-308");

            // As a guest, the star, Select Weight and Favorites each ask for sign-in. The
            // favorites screen shows the login warning above an empty list.
            Assert.Contains("title=\"Add Favorite\"", app.Run("click btnMyFavorite"));
            Assert.Contains("title=\"Select Weight\"", app.Run("dialog Cancel", "click rlSelectWeight"));
            var favorites = app.Run("dialog Cancel", "click btnFavorites");
            Assert.DoesNotContain("rlLoginWarning RelativeLayout gone", favorites);
            Assert.Contains("lvFavorites ListView rows=0", favorites);
        }

        [Fact]
        public void BulletWeightsPreviewListsTheGrainsFromPurchaseAndMultiSelect()
        {
            using var app = new AppSession(server);
            NewUser(app);
            // NewUser gives an unpaid account; View Weights in the Select Weight flow opens the
            // bullet-weights modal.
            app.Run(Link + "c-308", "click rlSelectWeight", "click llViewWeights");
            // Waits for the second grain row. The doubled backslash matches the literal "\n" the
            // dump prints for line breaks inside the label.
            Assert.Contains(Line("lblGrainBullets", "TextView", "150 Grain Bullets\\n165-168 Grain Bullets\\n"), ShowWhen(app, "165-168 Grain"));
            Assert.DoesNotContain("dialog:", app.Run("click llClose"));

            var multi = app.Run("click llPurchaseCartridge");
            // Finds the 9mm Luger row in the multi-select dump. Rows print as "[n] ...", so
            // Substring(1, IndexOf(']') - 1) takes n, for example "4" from "[4] txtTitle=...".
            // That index then targets the row's llGrains child.
            var row = multi.Split('\n').First(l => l.Contains("txtTitle=\"9mm Luger\"")).Trim();
            app.Run("click lvMultiItems:" + row.Substring(1, row.IndexOf(']') - 1) + ":llGrains");
            Assert.Contains(Line("lblGrainBullets", "TextView", "115 Grain Bullets\\n"), ShowWhen(app, "115 Grain"));
        }

        [Fact]
        public void LoadDataBeginsBehindThePurchaseAndShowsOnceBought()
        {
            using var app = new AppSession(server);
            var email = NewUser(app);
            // Without a purchase, Select Weight leads to PurchaseActivity.
            Assert.StartsWith("activity: PurchaseActivity", app.Run(Link + "c-308", "click rlSelectWeight"));
            // Reached directly, Select Weight lists the grains but a tap opens nothing.
            app.Run("back", "start SelectWeightActivity CaliberId=c-308");
            // Tapping a grain here leaves the same activity on screen.
            Assert.StartsWith("activity: SelectWeightActivity", app.Run("row lvWeights 0"));

            // Once c-308 is purchased, Select Weight lists both grain rows.
            server.Store.GrantPurchase(email, "c-308");
            var weights = app.Run("back", Link + "c-308", "click rlSelectWeight");
            Assert.Contains("[0] lblGrainName=\"150 Grain Bullets\"", weights);
            Assert.Contains("[1] lblGrainName=\"165-168 Grain Bullets\"", weights);

            // Row 0 (150 grain) opens the load-data screen with bullets, charges, powders and
            // footer note.
            var data = app.Run("row lvWeights 0");
            Assert.StartsWith("activity: ReloadingBulletsActivity", data);
            Assert.Contains(Line("lblCaliberName", "TextView", "308 Winchester"), data);
            Assert.Contains(Line("lblTrimNoteTitle", "TextView", "Case Trim Note"), data);
            Assert.Contains(Line("lblFooterNote", "TextView", "Start 10% below maximum."), data);
            Assert.Contains("[0] lblBulletTitle=\"150 gr. SP\" | lblItemNumber=\"Item No.3035\"", data);
            Assert.Contains("lblDataCol1=\"39.8\"", data);
            Assert.Contains("[2] lblItem=\"IMR 4064\"", data);
            // The note button on the first bullet opens a dialog whose Body holds the note text.
            // Dismissing it and tapping the store link opens an app-store URL.
            Assert.Contains(Line("Body", "TextView", "Also for 30-06."), app.Run("click gvGrainBullets:0:btnNote"));
            Assert.Contains("url: market://details?id=com.obnolia.melvalio", app.Run("click btnDismiss", "click lblStoreLink"));

            // Row 1 (165-168 grain) shows a note pointing at the 150 grain data and hides the
            // velocity table.
            var refer = app.Run("back", "row lvWeights 1");
            Assert.Contains(Line("lblReferNote", "TextView", "NOTE: USE 150 GRAIN POWDER DATA FOR LOADING THESE BULLETS"), refer);
            Assert.Contains("llVelocityTable LinearLayout gone", refer);
            Assert.Empty(Device.Errors);
        }

        [Fact]
        public void SubscriberSeesLoadDataAndRetiredEditionIsNotSold()
        {
            using var app = new AppSession(server);
            var email = NewUser(app);
            // A subscription expiring 30 days from now opens load data without any purchase: c-9mm
            // goes straight to SelectWeightActivity.
            server.Store.GrantSubscription(email, DateTime.UtcNow.AddDays(30));
            Assert.StartsWith("activity: SelectWeightActivity", app.Run(Link + "c-9mm", "click rlSelectWeight"));
            Assert.Contains("[1] lblItem=\"Winchester 231\"", app.Run("row lvWeights 0"));

            // The subscription is now expired. After switching to edition row 1, opening c-old-308
            // and tapping Select Weight shows the Retired Edition dialog.
            server.Store.GrantSubscription(email, DateTime.UtcNow.AddDays(-1));
            app.Run("back", "back", "click btnMenu", "click btnEditions", "row lvEditions 1");
            Assert.Contains("title=\"Retired Edition\"", app.Run(Link + "c-old-308", "click rlSelectWeight"));
            Assert.Empty(Device.Errors);
        }
    }
}
