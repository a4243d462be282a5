/*
 * One errata entry: the caliber it concerns, the reason and its creation time.
 */
using System;

namespace FenviTra.Poco.Models
{
    public class ErrataEntryRecord
    {
        public string CaliberId { get; set; }
        public string CaliberName { get; set; }
        public string Reason { get; set; }
        public DateTime DateCreatedUtc { get; set; }
    }
}
