/*
 * An edition described only by its name.
 */
namespace Melvalio.Poco.Models.Catalog
{
    public class EditionViewModel
    {
        public string Name { get; set; }
    }
}
