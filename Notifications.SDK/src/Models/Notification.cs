/*
 * Models a notification read from the API, with nullable read and dismissed times and a string
 * metadata map.
 */
using System;
using System.Collections.Generic;

namespace Notifications.SDK.Models
{
    public class Notification
    {
        public Notification()
        {
            // Starts MetaData empty so callers can add keys without a null check, and a response
            // without the field leaves it empty.
            MetaData = new Dictionary<string, string>();
        }

        public string Id { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public DateTime? DateReadUtc { get; set; }
        public DateTime? DateDismissedUtc { get; set; }
        public Dictionary<string, string> MetaData { get; set; }
        public DateTime DateCreatedUtc { get; set; }
    }
}
