/*
 * A catalog section for the mobile app; Type holds a SectionType, and the PDF may come as a blob
 * string or as a URL.
 */
using FenviTra.Poco.Enums;

namespace FenviTra.Poco.Models
{
    public class SectionMobileViewModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public SectionType Type { get; set; }
        public int SortOrder { get; set; }
        public string CoverPhotoUrl { get; set; }
        public bool ContainsNewCalibers { get; set; }
        public string PdfBlob { get; set; }
        public string PdfUrl { get; set; }
    }
}
