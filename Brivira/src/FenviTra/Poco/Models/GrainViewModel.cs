/*
 * Grain details: sectional density, diameter, a titled note, a footer note and a text reference to
 * another grain.
 */
namespace FenviTra.Poco.Models
{
    public class GrainViewModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public decimal SectionalDensity { get; set; }
        public decimal Diameter { get; set; }
        public string NoteTitle { get; set; }
        public string NoteBody { get; set; }
        public string FooterNote { get; set; }
        public string ReferToGrain { get; set; }
    }
}
