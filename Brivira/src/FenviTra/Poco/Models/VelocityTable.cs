/*
 * A velocity table: a list of velocities plus one entry per powder, whose weights are kept as
 * strings.
 */
using System.Collections.Generic;

namespace FenviTra.Poco.Models
{
    public class VelocityTable
    {
        public List<decimal> Velocities { get; set; } = new List<decimal>();
        public List<VelocityEntry> Entries { get; set; } = new List<VelocityEntry>();
    }

    public class VelocityEntry
    {
        public string PowderName { get; set; }
        public List<string> Weights { get; set; } = new List<string>();
    }
}
