/*
 * Minimal caliber reference: an id and a display name.
 */
namespace FenviTra.Poco.Models
{
    public class CaliberRecord
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
