/*
 * Caliber data for the mobile app. It covers the edition and section the caliber belongs to,
 * purchase and point pricing, and cartridge dimensions. It lists guns, barrels and primers with
 * grain ranges, and carries the user's favorite flag and note and log counts. The three small
 * classes below hold those list rows.
 */
using System;
using System.Collections.Generic;

namespace FenviTra.Poco.Models
{
    public class CaliberMobileViewModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string EditionId { get; set; }
        public string EditionName { get; set; }
        public string SectionName { get; set; }
        public bool Purchased { get; set; }
        /// <summary>
        /// Starts empty rather than null, as do Guns, Barrels and Primers below.
        /// </summary>
        public List<string> IncludedCalibers { get; set; } = new List<string>();
        public decimal PointPrice { get; set; }
        public int PointCost { get; set; }
        public bool ViewablePrePublish { get; set; }
        /// <summary>
        /// Nullable, so it has three states: true, false and not set.
        /// </summary>
        public bool? IsNew { get; set; }
        public bool HasErrata { get; set; }
        public string PictureUrl { get; set; }
        public string Case { get; set; }
        public decimal BulletDiameter { get; set; }
        public decimal MaxCartridgeOverallLength { get; set; }
        public decimal MaxCaseLength { get; set; }
        public decimal CaseTrimLength { get; set; }
        public string Description { get; set; }
        public string GunType { get; set; }
        public List<GunViewModel> Guns { get; set; } = new List<GunViewModel>();
        public List<BarrelViewModel> Barrels { get; set; } = new List<BarrelViewModel>();
        public List<PrimerViewModel> Primers { get; set; } = new List<PrimerViewModel>();
        public string Note { get; set; }
        /// <summary>
        /// Both timestamps are plain DateTime values, and nothing here forces their Kind to UTC.
        /// </summary>
        public DateTime DateCreatedUtc { get; set; }
        public DateTime DateLastModifiedUtc { get; set; }
        public bool Favorite { get; set; }
        public int RangeLogsCount { get; set; }
        public int UserNotesCount { get; set; }
        public string ReferenceCaliberId { get; set; }
    }

    /// <summary>
    /// Each of the three row types pairs a label with a GrainRange kept as free text, not as
    /// numbers.
    /// </summary>
    public class GunViewModel
    {
        public string Name { get; set; }
        public string GrainRange { get; set; }
    }

    public class BarrelViewModel
    {
        public string BarrelTwist { get; set; }
        public string GrainRange { get; set; }
    }

    public class PrimerViewModel
    {
        public string Name { get; set; }
        public string GrainRange { get; set; }
    }
}
