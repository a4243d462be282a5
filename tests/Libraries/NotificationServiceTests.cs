/*
 * Checks how the notification service library handles a bad base URL, missing configuration or
 * token, no connectivity, and a start hook that returns no token. Its configuration is held in
 * process-wide internal state. Tests that change the base URI, events or connectivity save the old
 * value first and restore it in finally blocks, so other tests see the original state.
 */
using System.Reflection;
using System.Threading.Tasks;
using Notifications.SDK.Configuration;
using Notifications.SDK.Events;
using Notifications.SDK.Exceptions;
using Notifications.SDK.Service;
using Plugin.Connectivity;
using Xunit;

namespace Tests.Libraries
{
    public class NotificationServiceTests
    {
        const string Url = "http://127.0.0.1:5080";

        // GlobalConfig is internal and process-wide; tests reach it to reset and restore it.
        static PropertyInfo Global(string name) =>
            typeof(NotificationsConfiguration).Assembly.GetType("Notifications.SDK.Configuration.GlobalConfig").GetProperty(name);

        [Fact]
        public void MalformedBaseUrlIsRefused() =>
            Assert.Throws<NotificationException>(() => new NotificationsConfiguration("no scheme here"));

        [Fact]
        public void ServiceRefusesToStartWithoutConfigurationOrToken()
        {
            // Clearing ApiBaseUri makes the service look unconfigured, and the finally block
            // restores it even if the assertion fails.
            var saved = Global("ApiBaseUri").GetValue(null);
            Global("ApiBaseUri").SetValue(null, null);
            try
            {
                var e = Assert.Throws<NotificationException>(() => new NotificationService("token"));
                Assert.StartsWith("Configuration for notifications not completed", e.HumanReadableMessage);
            }
            finally
            {
                Global("ApiBaseUri").SetValue(null, saved);
            }
            // Configuring a valid URL first lets the next constructor call get past the
            // configuration check to the empty-token check.
            new NotificationsConfiguration(Url);
            var empty = Assert.Throws<NotificationException>(() => new NotificationService(""));
            Assert.Equal("Authorization Token cannot be empty", empty.HumanReadableMessage);
        }

        [Fact]
        public async Task OfflineDeviceGetsNoInternetConnection()
        {
            var events = Global("Events").GetValue(null);
            var online = CrossConnectivity.Current.IsConnected;
            new NotificationsConfiguration(Url).RegisterEvents(new NotificationServiceEvents());
            // With connectivity forced off, GetAllAsync fails with the no-connection message.
            CrossConnectivity.Current.IsConnected = false;
            try
            {
                var e = await Assert.ThrowsAsync<NotificationException>(() => new NotificationService("token").GetAllAsync());
                Assert.Equal("No internet Connection", e.HumanReadableMessage);
            }
            finally
            {
                CrossConnectivity.Current.IsConnected = online;
                Global("Events").SetValue(null, events);
            }
        }

        [Fact]
        public async Task HookReturningNoTokenRaisesHiddenError()
        {
            var events = Global("Events").GetValue(null);
            // A hook that returns a null token makes the call fail with HideError set to true in
            // the exception data.
            new NotificationsConfiguration(Url).RegisterEvents(new NotificationServiceEvents { ApiCallStarting = () => Task.FromResult<string>(null) });
            try
            {
                var e = await Assert.ThrowsAsync<NotificationException>(() => new NotificationService("token").UnReadCountAsync());
                Assert.Equal(true, e.Data["HideError"]);
            }
            finally
            {
                Global("Events").SetValue(null, events);
            }
        }
    }
}
