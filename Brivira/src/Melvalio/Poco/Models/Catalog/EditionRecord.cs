/*
 * An edition reference: its id, name and URL.
 */
namespace Melvalio.Poco.Models.Catalog
{
    public class EditionRecord
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
