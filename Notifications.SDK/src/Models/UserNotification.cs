/*
 * Extends Notification with a per-user metadata map, which the constructor creates empty.
 */
using System.Collections.Generic;

namespace Notifications.SDK.Models
{
    public class UserNotification  :Notification
    {
        public UserNotification()
        {
            UserMetaData = new Dictionary<string, string>();
        }

        public  Dictionary<string, string> UserMetaData { get; set; }
    }
}
