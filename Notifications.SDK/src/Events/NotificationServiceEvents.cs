using System;
using System.Threading.Tasks;

namespace Notifications.SDK.Events
{
    public class NotificationServiceEvents
    {
        /// <summary>
        /// Function is run just before the start of an API call.
        /// This is the best place to implement a silent JWT retrieval method.
        /// Silent in this context means the user is not prompted for credentials each time.
        /// The method should return the JWT as a string.
        /// Leave the method blank if you are managing the JWT externally.
        /// </summary>
        public Func<Task<string>> ApiCallStarting { get; set; }
    }
}
