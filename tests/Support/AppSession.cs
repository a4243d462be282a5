using System;
using System.Linq;
using Host;
using Plugin.Settings;

namespace Tests.Support
{
    /// <summary>
    /// The app on the host stand-in against an in-process server (ServerFixture): a fresh settings file, then commands
    /// as a user types them. Each Run returns the screen the host prints.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public ServerFixture Server { get; }
        public DeviceHost Host { get; } = new DeviceHost(typeof(FenviTra.Android.MainApplication).Assembly);

        public AppSession(ServerFixture server)
        {
            Server = server;
            server.Point();
            CrossSettings.Current.Clear();
        }

        public string Start() => Checked(Host.Start());

        /// <summary>Runs each command in turn and returns the last screen; fails the test on an `error:` line.</summary>
        public string Run(params string[] commands) => commands.Aggregate("", (_, command) => Checked(Host.Run(command)));

        /// <summary>Runs the commands while the server answers <paramref name="path"/> as down (503); returns the last screen.</summary>
        public string RunWhileDown(string path, params string[] commands)
        {
            Server.Store.Down.Add(path);
            try { return Run(commands); }
            finally { Server.Store.Down.Remove(path); }
        }

        static string Checked(string screen) => screen.Split('\n').Any(line => line.StartsWith("error: "))
            ? throw new Xunit.Sdk.XunitException("An exception escaped on the UI thread:\n" + screen) : screen;

        /// <summary>From a fresh launch through Login and Password; returns the Editions screen.</summary>
        public string SignIn(string email = ServerFixture.UserEmail, string password = ServerFixture.UserPassword)
        {
            Start();
            return Run("type txtEmail " + email, "click btnLogin", "type txtPassword " + password, "click btnLogin");
        }

        /// <summary>Signs in and picks the first edition; returns the Main screen.</summary>
        public string OpenMain(string email = ServerFixture.UserEmail)
        {
            SignIn(email);
            return Run("row lvEditions 0");
        }

        public void Dispose() => Host.Stop();
    }
}
