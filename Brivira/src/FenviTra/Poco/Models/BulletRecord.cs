/*
 * Data for one bullet: identifiers, links, dimensions, ballistic figures and the shooting uses it
 * suits.
 */
using System.Collections.Generic;
using FenviTra.Poco.Enums;

namespace FenviTra.Poco.Models
{
    public class BulletRecord
    {
        public string Name { get; set; }
        public string Sku { get; set; }
        public string Note { get; set; }
        public string EcomUrl { get; set; }
        public string Url { get; set; }
        public bool IsDiscontinued { get; set; }
        public decimal BulletDiameter { get; set; }
        public decimal Weight { get; set; }
        public decimal SectionalDensity { get; set; }
        public decimal G1BallisticCoefficient { get; set; }
        /// <summary>
        /// Nullable, unlike G1BallisticCoefficient, so a bullet can lack a G7 figure.
        /// </summary>
        public decimal? G7BallisticCoefficient { get; set; }
        public string MuzzleVelocityRange { get; set; }
        /// <summary>
        /// Starts as an empty list, so items can be added without a null check.
        /// </summary>
        public List<ShootingApplicationType> ShootingApplications { get; set; } = new List<ShootingApplicationType>();
    }
}
