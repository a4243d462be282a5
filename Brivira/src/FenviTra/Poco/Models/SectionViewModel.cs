/*
 * A section name with its PDF as a URL or a blob string.
 */
namespace FenviTra.Poco.Models
{
    public class SectionViewModel
    {
        public string Name { get; set; }
        public string PdfUrl { get; set; }
        public string PdfBlob { get; set; }
    }
}
