/*
 * An uploaded file: its stored name, the name it was uploaded with, its URL and its creation time.
 */
using System;

namespace FenviTra.Poco.Models
{
    public class FileUploadViewModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string OriginalName { get; set; }
        public string Url { get; set; }
        public DateTime DateCreatedUtc { get; set; }
    }
}
