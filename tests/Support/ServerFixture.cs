using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using FenviTra.Shared.Service;
using Microsoft.AspNetCore.Builder;
using Notifications.SDK.Configuration;
using Plugin.Settings;
using Server;

namespace Tests.Support
{
    /// <summary>
    /// The server stand-in started in-process on a free loopback port with a fresh store, and the one setting
    /// (FENVITRA_SERVER_URL), a temporary settings file and the notifications SDK pointed at it.
    /// Use as IClassFixture&lt;ServerFixture&gt;. Users start unpaid: grant through <see cref="Store"/>.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public const string UserEmail = "user@example.com", UserPassword = "Passw0rd!", GuestEmail = "anonymous@catalog.example";

        public WebApplication App { get; }
        public Store Store { get; }
        public string Url { get; }
        public string SettingsFile { get; } = Path.Combine(Path.GetTempPath(), "fenvitra-test-" + Guid.NewGuid().ToString("N") + ".json");

        public ServerFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            App = StandInServer.Start(Url);
            Store = App.GetStore();
            Point();
        }

        /// <summary>Points the setting, the settings file and the notifications SDK at this server (SignIn does it too).</summary>
        public void Point()
        {
            Environment.SetEnvironmentVariable("FENVITRA_SERVER_URL", Url);
            Environment.SetEnvironmentVariable("FENVITRA_SETTINGS_FILE", SettingsFile);
            new NotificationsConfiguration(Url);
        }

        /// <summary>Signs in as the Login screen does (settings cleared, then ServiceApi.Login); returns the token.</summary>
        public async Task<string> SignIn(string email = UserEmail, string password = UserPassword)
        {
            Point();
            CrossSettings.Current.Clear();
            await new ServiceApi().Login(email, password);
            return Brivira.Shared.Helpers.Settings.AccessToken;
        }

        /// <summary>Registers and signs in a fresh account (no data, unpaid); returns its email. Its password is UserPassword.</summary>
        public async Task<string> SignInNewUser()
        {
            Point();
            CrossSettings.Current.Clear();
            var email = "u" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";
            await new ServiceApi().Register(email, "New", "User", UserPassword, UserPassword, false, null);
            return email;
        }

        public void Dispose()
        {
            App.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)App).Dispose();
            File.Delete(SettingsFile);
        }
    }
}
