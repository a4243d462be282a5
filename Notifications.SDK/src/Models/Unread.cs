/*
 * Holds the unread notification count returned by the API.
 */
namespace Notifications.SDK.Models
{
    public class Unread
    {
        public Unread()
        {
            
        }

        public int UnreadCount { get; set; }
    }
}
