// Stand-in for Plugin.PushNotifications (Azure Notification Hubs plugin): the device's push service.
// Registration and configuration are recorded; the host's user delivers a push (Deliver) and clicks
// a shown notification (Click), which raise the events the app handles.
using System;
using System.Collections.Generic;
using Plugin.PushNotifications.Abstractions;

namespace Plugin.PushNotifications.Abstractions
{
    public class PushNotificationConfigurationOptions
    {
        public string ChannelId { get; set; }
        public string ChannelName { get; set; }
        public int DrawableId { get; set; }
        public string HubName { get; set; }
        public string ConnectionString { get; set; }
        public string[] DefaultTags { get; set; }
    }

    public class PushNotificationEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }

    public interface IPushNotification
    {
        event EventHandler<PushNotificationEventArgs> PushNotificationReceived;
        event EventHandler<PushNotificationEventArgs> PushNotificationClicked;
        void Configure(PushNotificationConfigurationOptions options);
        void Register(string[] tags);
        void Unregister();
        void ShowLocalNotification(PushNotificationEventArgs e);
    }
}

namespace Plugin.PushNotifications
{
    public class PushNotificationConfigurationOptionsBuilder
    {
        readonly PushNotificationConfigurationOptions options = new PushNotificationConfigurationOptions();

        public PushNotificationConfigurationOptionsBuilder AddChannel(string channelId, string channelName)
        {
            options.ChannelId = channelId;
            options.ChannelName = channelName;
            return this;
        }

        public PushNotificationConfigurationOptionsBuilder AddPushNotificationDrawable(int resId)
        {
            options.DrawableId = resId;
            return this;
        }

        public PushNotificationConfigurationOptionsBuilder AddConnectionStrings(string hubName, string connectionString)
        {
            options.HubName = hubName;
            options.ConnectionString = connectionString;
            return this;
        }

        public PushNotificationConfigurationOptionsBuilder AddDefaultTags(string[] tags)
        {
            options.DefaultTags = tags;
            return this;
        }

        public PushNotificationConfigurationOptions Build() => options;
    }

    public class PushNotificationService : IPushNotification
    {
        public event EventHandler<PushNotificationEventArgs> PushNotificationReceived;
        public event EventHandler<PushNotificationEventArgs> PushNotificationClicked;

        public PushNotificationConfigurationOptions Options { get; private set; }
        /// <summary>The tags the app registered with; null while unregistered.</summary>
        public string[] RegisteredTags { get; private set; }
        /// <summary>Notifications shown in the device's notification area.</summary>
        public List<PushNotificationEventArgs> Shown { get; } = new List<PushNotificationEventArgs>();

        public void Configure(PushNotificationConfigurationOptions options) => Options = options;

        public void Register(string[] tags) => RegisteredTags = tags;

        public void Unregister() => RegisteredTags = null;

        public void ShowLocalNotification(PushNotificationEventArgs e) => Shown.Add(e);

        /// <summary>A push arriving from the hub.</summary>
        public void Deliver(PushNotificationEventArgs e) => PushNotificationReceived?.Invoke(this, e);

        /// <summary>The user taps a shown notification.</summary>
        public void Click(PushNotificationEventArgs e) => PushNotificationClicked?.Invoke(this, e);
    }

    public static class CrossPushNotifications
    {
        public static PushNotificationService Current { get; } = new PushNotificationService();
    }
}
