/*
 * Caliber entry of the bullet guide, carried inside BulletGuideListItem under a header.
 */
namespace FenviTra.Poco.Models
{
    public class BulletGuideCaliberRecord
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
