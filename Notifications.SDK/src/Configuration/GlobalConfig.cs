/*
 * Holds process-wide static settings: the API base URI and the registered event callbacks.
 */
using Notifications.SDK.Events;
using System;

namespace Notifications.SDK.Configuration
{
    internal class GlobalConfig
    {
        public static Uri ApiBaseUri { get; set; }
        public static NotificationServiceEvents Events { get; set; } = new NotificationServiceEvents();
    }
}
