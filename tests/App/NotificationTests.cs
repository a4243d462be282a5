/*
 * Drives the app through scripted AppSession commands against a shared fake server to check
 * notifications, the rating prompt, the cover page and the accept screen. Each test runs command
 * strings and matches the returned screen dump with Contains or StartsWith, using small helpers to
 * build the expected text. Some tests also read views on the device, or read and edit the server
 * store. Rating tests write the first-launch date into settings before the app starts, then stop
 * and restart the host so that state is read again.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Graphics;
using Android.Widget;
using FenviTra.Android;
using Melvalio.Shared.Helpers;
using Newtonsoft.Json;
using Plugin.Settings;
using Server;
using Tests.Support;
using Xunit;

namespace Tests.App
{
    /// <summary>
    /// xUnit creates one ServerFixture for the class and passes the same instance to every test, so
    /// store changes such as added notifications remain for later tests in the class.
    /// </summary>
    public class NotificationTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// LightOn ends in a newline, so it matches only when nothing such as "invisible" follows
        /// the view type on that dump line.
        /// </summary>
        const string LightOn = "rlNotificationLight RelativeLayout\n", LightOff = "rlNotificationLight RelativeLayout invisible";
        readonly ServerFixture server;

        public NotificationTests(ServerFixture server) => this.server = server;

        /// <summary>
        /// Builds the expected text of one list row for a notification dated midnight UTC on the
        /// first of the month. The date is converted to local time and printed with en-US patterns,
        /// so the expectation follows the machine's time zone. For 2024, 3 at UTC-5 it gives
        /// lblDate="2/29/2024" and lblTime="7:00 PM".
        /// </summary>
        static string Row(string title, string message, int year, int month)
        {
            var local = new DateTime(year, month, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime();
            var us = CultureInfo.GetCultureInfo("en-US");
            return $"lblTitle=\"{title}\" | lblMessage=\"{message}\" | lblDate=\"{local.ToString("M/d/yyyy", us)}\" | lblTime=\"{local.ToString("h:mm tt", us)}\"";
        }

        /// <summary>
        /// Reads the title text color of the given visible row of the notification list, doing the
        /// view lookup inside Device.Invoke, which returns the result.
        /// </summary>
        static Color TitleColor(int row) => Device.Invoke(() =>
            Device.CurrentActivity.FindViewById<ListView>(Resource.Id.lvNotifications).GetChildAt(row).FindViewById<TextView>(Resource.Id.lblTitle).TextColor);

        /// <summary>
        /// Inserts a notification straight into the server store with a fresh 32-digit id and the
        /// current time, so it is the newest entry on the next fetch.
        /// </summary>
        void AddNotification(string userId, string title) => server.Store.Notifications.Add(new NotificationRow
            { Id = Guid.NewGuid().ToString("N"), UserId = userId, Title = title, Content = "Ten percent off.", DateCreatedUtc = DateTime.UtcNow });

        /// <summary>Stores a first launch that many days ago, keeping the rest of the stored rating state.</summary>
        static void FirstLaunch(int daysAgo)
        {
            // The whole stored model is read and written back so other rating fields survive. When
            // nothing can be deserialized, a new model is used.
            var model = JsonConvert.DeserializeObject<RatingModel>(CrossSettings.Current.GetValueOrDefault("RatingModel", "")) ?? new RatingModel();
            model.DateFirstLaunchUtc = DateTime.UtcNow.AddDays(-daysAgo);
            // Must run before the app reads its settings at start, which is why tests call it
            // before OpenMain or Start.
            CrossSettings.Current.AddOrUpdateValue("RatingModel", JsonConvert.SerializeObject(model));
        }

        [Fact]
        public void NotificationsListNewestFirstMarksReadRefreshesAndOpensDetails()
        {
            using var app = new AppSession(server);
            // Two unread notifications for u-user light the indicator on Main and show a count of
            // 2 under More.
            Assert.Contains(LightOn, app.OpenMain());
            Assert.Contains("lblMenuNoticeCount TextView \"2\"", app.Run("click btnMore"));
            // Opening the list shows rows newest first and marks them read on the server, which
            // turns the light off and hides the count badge.
            var list = app.Run("click llNotifications");
            Assert.Contains("[0] " + Row("New data", "6.5 Creedmoor data is out.", 2024, 3) + "\n", list);
            Assert.Contains("[1] " + Row("Welcome", "Thanks for joining.", 2024, 1) + "\n", list);
            Assert.Contains(LightOff, list);
            // State keys join the user id and the notification id with a bar.
            Assert.NotNull(server.Store.NotificationStates["u-user|n-1"].Read);
            Assert.Contains("lblMenuNoticeCount TextView \"\" gone", app.Run("click btnMore"));

            AddNotification("u-user", "Sale");
            // The new notification appears only after closing More and pulling to refresh, and it
            // lands at row 0.
            Assert.Contains("[0] lblTitle=\"Sale\"", app.Run("click btnClose", "pull srRefresh"));
            // The unread new row is drawn black and the already-read row grey.
            Assert.Equal((Color.Black, Color.Rgb(97, 97, 99)), (TitleColor(0), TitleColor(1)));

            // Row 1 has an image loaded from the server's files path and a link button that opens
            // the PDF URL.
            Assert.Contains("imgPhoto ImageView\n", app.Run("row lvNotifications 1"));
            Assert.Equal(server.Url + "/files/65cm.jpg", Device.Invoke(() => Device.CurrentActivity.FindViewById<ImageView>(Resource.Id.imgPhoto).ImageUrl));
            Assert.Contains("url: " + server.Url + "/files/65cm.pdf", app.Run("click btnLink"));
            // Row 2 has neither, so both views are gone.
            var plain = app.Run("click btnBack", "row lvNotifications 2");
            Assert.Contains("imgPhoto ImageView gone", plain);
            Assert.Contains("btnLink Button \"Open Link\" gone", plain);
        }

        [Fact]
        public void PushLightsMainAndItsClickOpensNotificationsWithOrWithoutALiveActivity()
        {
            // Seeds a state entry for the new account and n-3 before the app signs in.
            server.Store.NotificationStates["u-new|n-3"] = (DateTime.UtcNow, null);
            using var app = new AppSession(server);
            app.OpenMain("new@example.com");
            Assert.Contains(LightOff, app.Run("dialog No"));
            AddNotification("u-new", "Offer");
            // The push command delivers a title|message pair, which lights Main and posts a system
            // notification with those texts.
            var pushed = app.Run("push Offer|Ten percent off.");
            Assert.Contains(LightOn, pushed);
            Assert.Contains("notification: \"Offer\" \"Ten percent off.\"", pushed);
            // Clicking the notification while Main is alive opens the notifications fragment.
            // After three backs no activity is left, and a second click starts Main from nothing
            // and still reaches the list.
            Assert.StartsWith("activity: MainActivity\nfragments: MenuFragment NotificationsFragment", app.Run("pushclick"));
            Assert.StartsWith("activity: (none)", app.Run("back", "back", "back"));
            Assert.StartsWith("activity: MainActivity\nfragments: MenuFragment NotificationsFragment", app.Run("pushclick"));
            // Drawer row 1 and then row 0 move away from notifications to the reloading overview.
            Assert.Contains("fragments: MenuFragment ReloadingOverviewFragment", app.Run("click btnMenu", "row lvMenu 1", "row lvMenu 0"));
        }

        [Fact]
        public void RatingPromptAfterTenDaysRemindsAtTheNextThresholdAndRateNowOpensTheStore()
        {
            using var app = new AppSession(server);
            // Eleven days since first launch passes the ten-day mark, so the prompt appears on
            // Main.
            FirstLaunch(11);
            Assert.Contains("title=\"Rate this app\"", app.OpenMain());
            app.Run("dialog Remind me later");
            // Stopping and starting the host reloads the rating state, and after Remind me later
            // the next start shows no prompt.
            app.Host.Stop();
            Assert.DoesNotContain("Rate this app", app.Start());
            app.Host.Stop();
            // Moving the first launch to 51 days reaches the next reminder, and Rate Now opens a
            // market URL.
            FirstLaunch(51);
            Assert.Contains("title=\"Rate this app\"", app.Start());
            Assert.Contains("url: market://details?id=", app.Run("dialog Rate Now"));
        }

        [Fact]
        public void RatingDontAskAgainStopsThePrompts()
        {
            using var app = new AppSession(server);
            FirstLaunch(11);
            app.OpenMain();
            app.Run("dialog No don't ask again");
            app.Host.Stop();
            // Even at 200 days, the choice stored by No don't ask again keeps the prompt away.
            FirstLaunch(200);
            Assert.DoesNotContain("Rate this app", app.Start());
        }

        [Fact]
        public void CoverPageStartOpensMain()
        {
            using var app = new AppSession(server);
            app.OpenMain();
            // Starting the cover page directly shows its Start button, which leads to Main's home
            // fragment.
            Assert.Contains("btnStart Button \"Start\"", app.Run("start CoverPageActivity"));
            Assert.StartsWith("activity: MainActivity\nfragments: MenuFragment HomeFragment", app.Run("click btnStart"));
        }

        [Fact]
        public void AcceptEnablesRegisterOnlyWhileBothSwitchesAreOn()
        {
            using var app = new AppSession(server);
            app.Start();
            // Register is enabled only while both switches are on. With one on it is disabled,
            // with both on the disabled flag is absent (the newline guards the match), and turning
            // one off disables it again.
            Assert.Contains("btnRegister Button \"Register\" disabled", app.Run("start AcceptActivity IsRegistering=true", "switch swAccept1 on"));
            Assert.Contains("btnRegister Button \"Register\"\n", app.Run("switch swAccept2 on"));
            Assert.Contains("btnRegister Button \"Register\" disabled", app.Run("switch swAccept1 off"));
        }
    }
}
