/*
 * A push notification with title, message, read flag, creation time and two string dictionaries of
 * extra data.
 */
using System;
using System.Collections.Generic;

namespace FenviTra.Shared.Models
{
    public class PushNotification
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public bool IsRead { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        /// <summary>
        /// Both dictionaries start empty, so lookups need no null check unless the dictionaries are
        /// replaced.
        /// </summary>
        public Dictionary<string, string> MetaData { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> UserMetaData { get; set; } = new Dictionary<string, string>();
    }
}
