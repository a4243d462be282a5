/*
 * List row pairing a header string with a bullet guide caliber record.
 */
using FenviTra.Poco.Models;

namespace FenviTra.Shared.Models
{
    public class BulletGuideListItem
    {
        public string Header { get; set; }
        public BulletGuideCaliberRecord BulletGuideCaliberRecord { get; set; }
    }
}
