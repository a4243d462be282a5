/*
 * Writes the shared static settings that NotificationService reads. The constructor checks and
 * stores the base URI, and RegisterEvents swaps in the callbacks and returns the same instance for
 * chaining. Both write static state, so the last configuration built wins.
 */
using Notifications.SDK.Exceptions;
using Notifications.SDK.Events;
using System;

namespace Notifications.SDK.Configuration
{
    public class NotificationsConfiguration
    {
        public NotificationsConfiguration(string apiBaseUrl)
        {
            if (apiBaseUrl.EndsWith("/"))
            {
                apiBaseUrl = apiBaseUrl.Substring(0, apiBaseUrl.LastIndexOf("/"));
            }


            try
            {
                 GlobalConfig.ApiBaseUri = new Uri(apiBaseUrl);
            }
            catch
            {
                throw new NotificationException("Base URI malformed.  Please include full http or https and it's domain.  Do not include '/' at the end", null);
            }
        }
        /// <summary>
        /// Register the Events class so SDK can use the events
        /// </summary>
        public NotificationsConfiguration RegisterEvents(NotificationServiceEvents events)
        {
            GlobalConfig.Events = events;

            return this;
        }
    }
}
