/*
 * List row pairing a section name with the caliber view model it shows.
 */
using FenviTra.Poco.Models;

namespace FenviTra.Shared.Models
{
    public class ReloadingDataListItem
    {
        public string SectionName { get; set; }
        public CaliberMobileViewModel CaliberMobileViewModel { get; set; }
    }
}
