/*
 * Covers catalogue navigation: the edition list, home grid, section picker, navigation drawer, PDF
 * viewer, bullet guides and outbound links. It follows the same pattern of an AppSession driven by
 * text commands against the shared ServerFixture, with asserts on the returned dumps and the
 * store. PdfUrl and DrawerOpen read live view state the dump does not carry. Several tests run
 * commands under RunWhileDown, which makes one API path fail, to check that the screens still load
 * or stay put.
 */
using System;
using System.Linq;
using Android.App;
using Android.Webkit;
using Android.Widget;
using FenviTra.Android;
using Tests.Support;
using Xunit;
using R = FenviTra.Android.Resource;

namespace Tests.App
{
    /// <summary>Issue [G]: editions, home, section picker, drawer catalogue, PDFs, bullet guides, links.</summary>
    public class CatalogueTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture server;

        public CatalogueTests(ServerFixture server) => this.server = server;

        /// <summary>
        /// Returns the PDF WebView's current URL, which tests compare with the viewer prefix
        /// followed by the escaped file URL.
        /// </summary>
        static string PdfUrl() => Device.Invoke(() => Device.CurrentActivity.FindViewById<WebView>(R.Id.wvPdfViewer).Url);

        /// <summary>
        /// Casts the current activity to MainActivity and asks whether the drawer holding
        /// flMenuContainer is open. The cast throws if another activity is current.
        /// </summary>
        static bool DrawerOpen() => Device.Invoke(() => { var main = (MainActivity)Device.CurrentActivity; return main.dlDrawer.IsDrawerOpen(main.flMenuContainer); });

        [Fact]
        public void EditionsMarkOwnedShowExtrasAndComeBackFromHomeAndDrawer()
        {
            using var app = new AppSession(server);
            var email = server.SignInNewUser().GetAwaiter().GetResult();
            // The purchase and subscription are granted before sign-in, so the first edition list
            // already shows the owned marker and the extras.
            server.Store.GrantPurchase(email, "c-308");
            server.Store.GrantSubscription(email, DateTime.UtcNow.AddDays(30));

            var editions = app.SignIn(email);
            // The trailing "\n" anchors the end of each row, so row 1 is proved to carry no
            // lblMine.
            Assert.Contains("[0] lblName=\"2024 Edition\" | lblMine=\"Owned\"\n", editions);
            Assert.Contains("[1] lblName=\"2019 Edition\"\n", editions);
            Assert.Contains("llExtras LinearLayout\n", editions);

            // Picking an edition sets the home header. btnChooseEdition, or the drawer's
            // btnEditions, returns to the edition list.
            Assert.Contains("lblHomeHeader TextView \"2024 Edition\"", app.Run("row lvEditions 0"));
            Assert.StartsWith("activity: EditionsActivity", app.Run("click btnChooseEdition"));
            Assert.Contains("lblHomeHeader TextView \"2019 Edition\"", app.Run("row lvEditions 1"));
            Assert.StartsWith("activity: EditionsActivity", app.Run("click btnMenu", "click btnEditions"));
        }

        [Fact]
        public void UnsubscribedUserSeesNoOwnedMarkerNorExtras()
        {
            using var app = new AppSession(server);
            // A fresh account with nothing granted sees neither the owned marker nor the extras.
            var editions = app.SignIn(server.SignInNewUser().GetAwaiter().GetResult());
            Assert.DoesNotContain("lblMine", editions);
            Assert.Contains("llExtras LinearLayout gone", editions);

            // The owned markers are optional: editions still load when the purchases request fails.
            Assert.Contains("[1] lblName=\"2019 Edition\"", app.RunWhileDown("/api/Calibers/PurchasedList", "start EditionsActivity", "dialog Ok"));
        }

        [Fact]
        public void HomeShowsSectionsVideosAndHeader()
        {
            using var app = new AppSession(server);
            var home = app.OpenMain();
            Assert.Contains("lblHomeHeader TextView \"2024 Edition\"", home);
            // Four section tiles; index 3 is the rifle bullet guide.
            Assert.Contains("gvSections ExpandableHeightGridView rows=4", home);
            Assert.Contains("[3] lblSectionName=\"Rifle Bullet Guide\"", home);
            // Counts dump lines that begin with "video WebView url=" once indentation is trimmed.
            // Exactly two are expected.
            Assert.Equal(2, home.Split('\n').Count(l => l.Trim().StartsWith("video WebView url=")));
            Assert.DoesNotContain("dialog:", home);
        }

        [Fact]
        public void GuestGetsNotLoggedInDialogWhoseLoginLeadsToLogin()
        {
            using var app = new AppSession(server);
            app.Start();
            // A guest's home shows the not-logged-in dialog with a Cancel button, and hides the QR
            // scan button.
            var home = app.Run("click btnContinue", "row lvEditions 0");
            Assert.Contains("btnCancelLogin Button \"Cancel\"", home);
            Assert.Contains("btnQrScan ImageButton gone", home);

            Assert.DoesNotContain("dialog:", app.Run("click btnCancelLogin"));
            // Cancel closes the dialog. Going home and tapping login then opens LoginActivity.
            Assert.StartsWith("activity: LoginActivity", app.Run("click btnHome", "click btnLogin"));
        }

        [Fact]
        public void MarketingPromptAnswerIsSavedOnServer()
        {
            using var app = new AppSession(server);
            // Opening Main for this account shows the marketing prompt. Answering No closes it and
            // stores false on the server.
            Assert.Contains("title=\"Receive Marketing Updates\"", app.OpenMain("new@example.com"));
            Assert.DoesNotContain("dialog:", app.Run("dialog No"));
            Assert.False(server.Store.UserByEmail("new@example.com").ShouldReceiveMarketingUpdates);
        }

        [Fact]
        public void HomeCartridgeSectionPicksCaliberIntoOverview()
        {
            using var app = new AppSession(server);
            app.OpenMain();
            // Section tile 2 opens the picker with 8 calibers. Typing 44 narrows it to one, which
            // opens the 44 Magnum overview.
            Assert.Contains("lvSections ListView rows=8", app.Run("row gvSections 2"));
            Assert.Contains("lvSections ListView rows=1", app.Run("type txtSearch 44"));
            var overview = app.Run("row lvSections 0");
            Assert.Contains("fragments: MenuFragment ReloadingOverviewFragment", overview);
            Assert.Contains("lblCaliberName TextView \"44 Magnum\"", overview);
            Assert.Contains("lblSection TextView \"Handgun Cartridges\"", overview);

            // Opened with no section, the picker shows the (here empty) handgun list.
            Assert.Contains("[0] \"Nothing Found\"", app.Run("start SelectSectionActivity"));
        }

        [Fact]
        public void WhatsHotOpensNewCalibersAndFiltersCombine()
        {
            using var app = new AppSession(server);
            var email = server.SignInNewUser().GetAwaiter().GetResult();
            // Owning c-243 is what makes that caliber count under the owned filter.
            server.Store.GrantPurchase(email, "c-243");
            app.OpenMain(email);
            // Tapping llWhatsHot inside grid item 1 opens the picker at 3 rows; the owned toggle
            // gives 4. With both toggles clicked, only 243 Winchester, the one owned caliber,
            // remains.
            Assert.Contains("lvSections ListView rows=3", app.Run("click gvSections:1:llWhatsHot"));
            Assert.Contains("lvSections ListView rows=4", app.Run("click llShowOwned"));
            var owned = app.Run("click llShowNew");
            Assert.Contains("lvSections ListView rows=1\n    [0] tvSectionName=\"243 Winchester\"", owned);

            // btnBack leaves the picker for the home fragment.
            Assert.Contains("fragments: MenuFragment HomeFragment", app.Run("click btnBack"));
        }

        [Fact]
        public void HomeBulletGuideSectionPicksGuideIntoListing()
        {
            using var app = new AppSession(server);
            app.OpenMain();
            // Tile 3 opens the bullet-guide picker under a Rifle Bullets header. Row 2 opens the
            // 22 caliber guide listing.
            Assert.Contains("[0] tvHeaderText=\"Rifle Bullets\"", app.Run("row gvSections 3"));
            var listing = app.Run("row lvSections 2");
            Assert.Contains("lblCaliber TextView \"22 Caliber (.224)\"", listing);
            Assert.Contains("lblSkuName=\"#2245 55 gr. FMJ\"", listing);
        }

        [Fact]
        public void DrawerBrowsesSectionsCalibersGuidesAndCloses()
        {
            using var app = new AppSession(server);
            app.OpenMain();
            app.Run("click btnMenu");
            Assert.True(DrawerOpen());
            // Drawer row 1 lists 14 calibers, and searching "30" leaves 5. Clearing the search and
            // clicking the new filter leaves 3. Back shows the top menu, where index 5 is Free
            // PDFs.
            Assert.Contains("lvMenu ListView rows=14", app.Run("row lvMenu 1"));
            Assert.Contains("lvMenu ListView rows=5", app.Run("type txtSearch 30"));
            Assert.Contains("lvMenu ListView rows=3", app.Run("type txtSearch ", "click llShowNew"));
            Assert.Contains("[5] lblTitle=\"Free PDFs\"", app.Run("click btnBack"));
            // Drawer row 3 lists the bullet guides, with the caliber and its note in separate
            // labels.
            Assert.Contains("[1] lblCaliber=\"22 Caliber \" | lblCaliberNote=\"(.224)\"", app.Run("row lvMenu 3"));
            // Picking a caliber from the drawer opens its overview and closes the drawer.
            Assert.Contains("lblCaliberName TextView \"308 Winchester\"", app.Run("click btnBack", "row lvMenu 1", "row lvMenu 0"));
            Assert.False(DrawerOpen());

            app.Run("click btnMenu", "click btnBack");
            // Clicks the btnMenu inside flMenuContainer directly through PerformClick, then dumps
            // the screen. The drawer must end up closed.
            Device.Invoke(() => ((MainActivity)Device.CurrentActivity).flMenuContainer.FindViewById<ImageButton>(R.Id.btnMenu).PerformClick());
            app.Run("show");
            Assert.False(DrawerOpen());
        }

        [Fact]
        public void DrawerSearchOverASectionThatFailedToLoadDoesNothing()
        {
            using var app = new AppSession(server);
            app.OpenMain();
            // While MobileList fails, the error dialog is dismissed and a search typed over the
            // unloaded section leaves MainActivity on screen.
            Assert.StartsWith("activity: MainActivity", app.RunWhileDown("/api/Calibers/MobileList", "click btnMenu", "row lvMenu 1", "dialog Ok", "type txtSearch 30"));
        }

        [Fact]
        public void PdfsOpenFromHomeDrawerSectionAndCollection()
        {
            using var app = new AppSession(server);
            app.OpenMain();
            // Viewer prefix. The file URL is appended after Uri.EscapeDataString, so its ':' and
            // '/' become %3A and %2F.
            const string viewer = "https://docs.google.com/gview?embedded=true&url=";
            Assert.Contains("lblTitle TextView \"Introduction\"", app.Run("row gvSections 0"));
            Assert.Equal(viewer + Uri.EscapeDataString(server.Url + "/files/intro-2024.pdf"), PdfUrl());

            app.Run("back");
            // The first drawer row opens the same intro PDF in PdfViewerFragment.
            Assert.Contains("fragments: MenuFragment PdfViewerFragment", app.Run("click btnMenu", "row lvMenu 0"));
            Assert.Equal(viewer + Uri.EscapeDataString(server.Url + "/files/intro-2024.pdf"), PdfUrl());

            // Drawer row 5 is the PDF collection. Searching "burn" leaves Powder Burn Rates, which
            // opens with an empty title label.
            Assert.Contains("[0] lblCaliber=\"Powder Burn Rates\"", app.Run("click btnMenu", "row lvMenu 5", "type txtSearch burn"));
            Assert.Contains("lblTitle TextView \"\"", app.Run("row lvMenu 0"));
            Assert.Equal(viewer + Uri.EscapeDataString(server.Url + "/files/burn-rates.pdf"), PdfUrl());
        }

        [Fact]
        public void BulletListingShowsSpecsPopupsAndShop()
        {
            using var app = new AppSession(server);
            app.OpenMain();
            // Drawer row 3, then guide 0, opens a bullet listing whose first row shows the SKU,
            // diameter, SD, both BCs and the MV range.
            var listing = app.Run("click btnMenu", "row lvMenu 3", "row lvMenu 0");
            // The diameter label holds an inch mark, so the expected text has an escaped quote
            // inside the quoted value.
            Assert.Contains("[0] lblSkuName=\"#3035 150 gr. SP\" | lblDiameter=\".308\" 150 gr.\" | lblSD=\"SD: 0.226\" | lblG1BC=\"G1 BC: 0.338\" | lblG7BC=\"G7 BC: 0.168\" | lblMVRange=\"2400-3000\"", listing);
            Assert.Contains("lblDiscontinued=\"Discontinued\"", listing);

            // Tapping a bullet opens a modal, and its close button dismisses it. The note-back
            // view shows a note whose tap opens a web URL. Row 1's ecommerce button opens the
            // server's shop page.
            Assert.Contains("dialog:", app.Run("click lvBullets:0:lvl_bullet"));
            Assert.DoesNotContain("dialog:", app.Run("click btnCloseModal"));
            Assert.Contains("txtNote TextView \"BC measured by Doppler radar: see melvalio.com/bc\"", app.Run("click lvBullets:0:lvl_noteBack"));
            Assert.Contains("url: https://www.melvalio.com/support/ballistic-coefficient", app.Run("click txtNote"));
            Assert.Contains("url: " + server.Url + "/shop/3040", app.Run("click btnCloseModal", "click lvBullets:1:btnEcommerce"));
        }

        [Fact]
        public void BackToEarlierListingDrawsTheReloadedGuide()
        {
            using var app = new AppSession(server);
            app.OpenMain();
            // Opens guide 0, then guide 1 through the drawer. Back must redraw the 22 caliber
            // guide with its single bullet.
            app.Run("click btnMenu", "row lvMenu 3", "row lvMenu 0", "row lvMenu 1");
            var back = app.Run("back");
            Assert.Contains("lblCaliber TextView \"22 Caliber (.224)\"", back);
            Assert.Contains("lvBullets ListView rows=1\n    [0] lblSkuName=\"#2245 55 gr. FMJ\"", back);
        }

        [Fact]
        public void MoreOpensCorporateWebPage()
        {
            using var app = new AppSession(server);
            app.OpenMain();
            // The More menu's corporate-page entry opens an external URL.
            Assert.Contains("url: http://www.catalog-vendor.example/corporate", app.Run("click btnMore", "click llCorporateWebpage"));
        }

        [Fact]
        public void LinkWithCaliberOpensOverviewAndWithoutItHome()
        {
            using var app = new AppSession(server);
            app.OpenMain();
            // A link with caliberId opens that caliber's overview; a bare link opens home.
            var overview = app.Run("start fenvitra://open?caliberId=c-9mm");
            Assert.Contains("fragments: MenuFragment ReloadingOverviewFragment", overview);
            Assert.Contains("lblCaliberName TextView \"9mm Luger\"", overview);
            Assert.Contains("fragments: MenuFragment HomeFragment", app.Run("start fenvitra://open"));
        }
    }
}
