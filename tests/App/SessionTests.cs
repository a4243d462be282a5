/*
 * Covers sign-in, registration, password reset, guest access, logout and expired sessions by
 * driving AppSession against the shared fake server. Helpers reach the password screen for the
 * known user or the register screen for a new email, because Login branches on whether the server
 * knows the address. Besides screen dumps, tests check what sign-in leaves behind: push tags,
 * stored settings and the login state reported by the service layer. They also check whether a
 * restarted host comes back signed in or at login.
 */
using Android.App;
using Android.Text;
using Android.Widget;
using FenviTra.Android;
using Plugin.PushNotifications;
using Plugin.Settings;
using Tests.Support;
using Xunit;
using AppSettings = Brivira.Shared.Helpers.Settings;

namespace Tests.App
{
    public class SessionTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture server;

        public SessionTests(ServerFixture server) => this.server = server;

        /// <summary>
        /// Formats a title and message pair the way the dump shows an open dialog.
        /// </summary>
        static string Dialog(string title, string message) => "title=\"" + title + "\" message=\"" + message + "\"";

        /// <summary>
        /// Typing the fixture's known email and pressing Login moves on to the password screen.
        /// </summary>
        static string AtPassword(AppSession app)
        {
            app.Start();
            return app.Run("type txtEmail " + ServerFixture.UserEmail, "click btnLogin");
        }

        /// <summary>
        /// Takes the same steps as AtPassword, but an email the server does not know leads to
        /// registration instead.
        /// </summary>
        static string AtRegister(AppSession app, string email)
        {
            app.Start();
            return app.Run("type txtEmail " + email, "click btnLogin");
        }

        [Fact]
        public void EmptyEmailIsRefusedOnLogin()
        {
            using var app = new AppSession(server);
            app.Start();
            // With no email typed, the app stays on login and shows an error dialog.
            var screen = app.Run("click btnLogin");
            Assert.StartsWith("activity: LoginActivity", screen);
            Assert.Contains(Dialog("Login Error", "An email is required to continue."), screen);
        }

        [Fact]
        public void EmptyPasswordIsRefused()
        {
            using var app = new AppSession(server);
            var screen = AtPassword(app);
            Assert.Contains("lblUserEmail TextView \"" + ServerFixture.UserEmail + "\"", screen);
            Assert.Contains(Dialog("Error", "A password is required to login."), app.Run("click btnLogin"));
        }

        [Fact]
        public void WrongPasswordShowsTheServersMessage()
        {
            using var app = new AppSession(server);
            // A wrong password leaves the app on the password screen with the server's message and
            // no session.
            var screen = app.SignIn(password: "Wrong0ne!");
            Assert.StartsWith("activity: PasswordActivity", screen);
            Assert.Contains(Dialog("Error", "The email or password is incorrect."), screen);
            Assert.False(FenviTra.Shared.Service.ServiceApiBase.IsLoggedIn());
        }

        [Fact]
        public void SignInRegistersPushAndLeadsToEditions()
        {
            using var app = new AppSession(server);
            // A successful sign-in registers the user id as the only push tag and stores the id
            // and email in settings.
            Assert.StartsWith("activity: EditionsActivity", app.SignIn());
            Assert.Equal(new[] { "u-user" }, CrossPushNotifications.Current.RegisteredTags);
            Assert.Equal("u-user", CrossSettings.Current.GetValueOrDefault("ApplicationUserId", ""));
            Assert.Equal(ServerFixture.UserEmail, CrossSettings.Current.GetValueOrDefault("Email", ""));
        }

        [Fact]
        public void ShowHideSwapsThePasswordInputAndBackReturnsToLogin()
        {
            using var app = new AppSession(server);
            AtPassword(app);
            (InputTypes, int) State() => Device.Invoke(() => (Device.CurrentActivity.FindViewById<EditText>(Resource.Id.txtPassword).InputType,
                Device.CurrentActivity.FindViewById<ImageButton>(Resource.Id.btnShowHide).ImageResource));

            // Each click toggles between visible and masked text and swaps the icon: visible text
            // shows the hide icon and masked text shows the visible icon.
            app.Run("click btnShowHide");
            Assert.Equal((InputTypes.ClassText | InputTypes.TextVariationVisiblePassword, Resource.Drawable.hide), State());
            app.Run("click btnShowHide");
            Assert.Equal((InputTypes.ClassText | InputTypes.TextVariationPassword, Resource.Drawable.visible), State());
            Assert.StartsWith("activity: LoginActivity", app.Run("click btnBack"));
        }

        [Fact]
        public void RegisterShowsValidatorMessages()
        {
            using var app = new AppSession(server);
            Assert.Contains("lblEmail TextView \"ann.v@example.com\"", AtRegister(app, "ann.v@example.com"));
            // Checks run in field order. With only a last name, the first name is reported, and
            // once that is typed the missing password is reported.
            Assert.Contains(Dialog("Error", "A first name is required."), app.Run("type txtLastName Lee", "click btnRegister"));
            Assert.Contains(Dialog("Error", "A password is required."), app.Run("dialog OK", "type txtFirstName Ann", "click btnRegister"));
        }

        [Fact]
        public void RegisterShowsTheServersRefusal()
        {
            using var app = new AppSession(server);
            AtRegister(app, "ann.r@example.com");
            // "short" gets past the app's checks, but the server rejects it by its length rule, so
            // no account is created and the app stays on register.
            var screen = app.Run("type txtFirstName Ann", "type txtLastName Lee", "type txtPassword short", "click btnRegister");
            Assert.StartsWith("activity: RegisterActivity", screen);
            Assert.Contains("title=\"Error\" message=\"The password must be at least 8 characters long", screen);
            Assert.Null(server.Store.UserByEmail("ann.r@example.com"));
        }

        [Fact]
        public void RegisterSignsTheNewUserInAndLeadsToEditions()
        {
            using var app = new AppSession(server);
            AtRegister(app, "ann.lee@example.com");
            var screen = app.Run("type txtFirstName Ann", "type txtLastName Lee", "type txtPassword Passw0rd!", "type txtConfirmPassword Passw0rd?", "click btnRegister");
            // A mismatched confirmation is reported before the account is created.
            Assert.Contains(Dialog("Error", "The password and the confirmation do not match."), screen);
            // With matching passwords and the updates switch on, the account is created with
            // marketing updates enabled, and its id is the one stored in settings.
            screen = app.Run("dialog Ok", "type txtConfirmPassword Passw0rd!", "switch swReceiveUpdates on", "click btnRegister");
            Assert.StartsWith("activity: EditionsActivity", screen);
            var user = server.Store.UserByEmail("ann.lee@example.com");
            Assert.True(user.ShouldReceiveMarketingUpdates);
            Assert.Equal(user.Id, CrossSettings.Current.GetValueOrDefault("ApplicationUserId", ""));
        }

        [Fact]
        public void ForgotPasswordNeedsAnEmailThenSendsTheRequest()
        {
            using var app = new AppSession(server);
            AtPassword(app);
            // The reset screen starts with the login email filled in, and clearing it gives the
            // email-required error.
            Assert.Contains("txtEmail EditText \"" + ServerFixture.UserEmail + "\"", app.Run("click btnForgotPassword"));
            Assert.Contains(Dialog("Error", "An email is required."), app.Run("type txtEmail ", "click btnSubmit"));

            // A filled-in email sends the request, which the server records.
            var screen = app.Run("dialog OK", "type txtEmail " + ServerFixture.UserEmail, "click btnSubmit");
            Assert.Contains(Dialog("Email Sent", "A password reset request email has been sent to you."), screen);
            Assert.Contains(ServerFixture.UserEmail, server.Store.PasswordResets);
        }

        [Fact]
        public void GuestContinuesToEditionsIsTreatedAsGuestAndStaysSignedIn()
        {
            using var app = new AppSession(server);
            app.Start();
            // Continue skips sign-in, and the service layer then reports no registered user.
            Assert.StartsWith("activity: EditionsActivity", app.Run("click btnContinue"));
            Assert.False(FenviTra.Shared.Service.ServiceApi.RegisteredUser());

            // Home shows guests its not-logged-in dialog; More offers Login instead of Logout.
            var main = app.Run("row lvEditions 0");
            Assert.Contains("btnCancelLogin Button", main);
            Assert.Contains("lblTitle TextView \"Login\"", app.Run("click btnCancelLogin", "click btnMore"));

            // A restart goes straight to Main, so guest mode persists across runs.
            app.Host.Stop();
            Assert.StartsWith("activity: MainActivity", app.Start());
        }

        /// <summary>
        /// Shared checks for every logout path: the app is back at login, push tags are cleared,
        /// there is no session and the stored edition is cleared. A restart must still stop at
        /// login, which shows the sign-out was persisted.
        /// </summary>
        static void AssertSignedOut(AppSession app, string screen)
        {
            Assert.StartsWith("activity: LoginActivity", screen);
            Assert.Null(CrossPushNotifications.Current.RegisteredTags);
            Assert.False(FenviTra.Shared.Service.ServiceApiBase.IsLoggedIn());
            Assert.Equal("", CrossSettings.Current.GetValueOrDefault("EditionId", ""));
            app.Host.Stop();
            Assert.StartsWith("activity: LoginActivity", app.Start());
        }

        [Fact]
        public void LogoutFromMoreAfterConfirmation()
        {
            using var app = new AppSession(server);
            app.OpenMain();
            Assert.Contains(Dialog("Logout", "Would you like to logout?"), app.Run("click btnMore", "click llLogout"));
            AssertSignedOut(app, app.Run("dialog Logout"));
        }

        [Fact]
        public void LogoutFromTheDrawer()
        {
            using var app = new AppSession(server);
            app.OpenMain();
            AssertSignedOut(app, app.Run("click btnLogout", "dialog Logout"));
        }

        [Fact]
        public void LogoutFromMyProfile()
        {
            using var app = new AppSession(server);
            app.OpenMain();
            // The profile screen asks for confirmation with different wording from More and the
            // drawer.
            Assert.Contains(Dialog("Logout", "Are You Sure?"), app.Run("click btnMore", "click llMyAccount", "click rlMyProfile", "click llLogout"));
            var signedOut = app.Run("dialog Logout");
            // Back after logout leaves no activity, so the earlier screens were closed. This runs
            // before AssertSignedOut, which restarts the host.
            Assert.StartsWith("activity: (none)", app.Run("back"));
            AssertSignedOut(app, signedOut);
        }

        [Fact]
        public void UnauthorizedAnswerClearsSettingsAndStartsLoginAsNewTask()
        {
            using var app = new AppSession(server);
            app.OpenMain();
            app.Host.Stop();
            // A token the server rejects is set while the app is stopped.
            AppSettings.AccessToken = "expired-token";

            // The unauthorized answer clears settings and starts login as a new task, leaving
            // login as the only activity.
            Assert.StartsWith("activity: LoginActivity", app.Start());
            Assert.Equal(1, Device.Invoke(() => Device.Activities.Count));
            Assert.Equal("", CrossSettings.Current.GetValueOrDefault("EditionId", ""));
            Assert.False(FenviTra.Shared.Service.ServiceApiBase.IsLoggedIn());
        }

        [Fact]
        public void UnauthorizedMelvalioAnswerAlsoStartsLogin()
        {
            using var app = new AppSession(server);
            app.OpenMain();
            app.Run("click btnMore", "click llMyAccount");
            // Replacing the token mid-session makes the profile request come back unauthorized,
            // which also leads to login and ends the session.
            AppSettings.AccessToken = "expired-token";

            Assert.StartsWith("activity: LoginActivity", app.Run("click rlMyProfile"));
            Assert.False(FenviTra.Shared.Service.ServiceApiBase.IsLoggedIn());
        }
    }
}
