/*
 * Carries an SDK error's text in HumanReadableMessage and its cause in OriginalException, while
 * the base Message and InnerException stay at their defaults.
 */
using System;

namespace Notifications.SDK.Exceptions
{
    public class NotificationException : Exception
    {
        public NotificationException(string humanReadableMessage, Exception originalException = null) : base()
        {
            OriginalException = originalException;
            HumanReadableMessage = humanReadableMessage;
        }

        public Exception OriginalException { get; set; }
        public string HumanReadableMessage { get; set; }
    }
}
