using Tests.Support;
using Xunit;

namespace Tests.App
{
    public class LaunchTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture server;

        public LaunchTests(ServerFixture server) => this.server = server;

        [Fact]
        public void FreshStartShowsLoginAndSignedInStartShowsMain()
        {
            using var app = new AppSession(server);
            Assert.StartsWith("activity: LoginActivity", app.Start());

            Assert.StartsWith("activity: MainActivity", app.OpenMain());
            app.Host.Stop();

            // A new application object over the same settings file: the stored token and edition lead straight to Main.
            Assert.StartsWith("activity: MainActivity", app.Start());
        }
    }
}
