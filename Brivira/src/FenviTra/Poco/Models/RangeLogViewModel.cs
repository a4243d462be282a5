/*
 * A user's range log entry for one caliber, with title, text and creation time.
 */
using System;

namespace FenviTra.Poco.Models
{
    public class RangeLogViewModel
    {
        public string Id { get; set; }
        public string CaliberId { get; set; }
        public string CaliberName { get; set; }
        public string Title { get; set; }
        public string TextEntry { get; set; }
        public DateTime DateCreatedUtc { get; set; }
    }
}
