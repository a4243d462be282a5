/*
 * Holds the URL of one home screen video.
 */
namespace FenviTra.Poco.Models
{
    public class HomescreenVideoRecord
    {
        public string Url { get; set; }
    }
}
