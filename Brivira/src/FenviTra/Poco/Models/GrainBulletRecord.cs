/*
 * A bullet listed under a grain: identifiers, link, cartridge overall length, sectional density
 * and ballistic coefficients.
 */
namespace FenviTra.Poco.Models
{
    public class GrainBulletRecord
    {
        public string Name { get; set; }
        public string Sku { get; set; }
        public string Note { get; set; }
        public string Url { get; set; }
        public decimal CartridgeOverallLength { get; set; }
        public decimal SectionalDensity { get; set; }
        public decimal G1BallisticCoefficient { get; set; }
        /// <summary>
        /// Nullable, so a bullet may have no G7 coefficient while G1 always has a value.
        /// </summary>
        public decimal? G7BallisticCoefficient { get; set; }
        public bool IsDiscontinued { get; set; }
    }
}
