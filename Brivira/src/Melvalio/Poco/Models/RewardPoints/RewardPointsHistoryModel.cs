/*
 * One reward point history entry: the points and the creation time.
 */
using System;

namespace Melvalio.Poco.Models.RewardPoints
{
    public class RewardPointsHistoryModel
    {
        public int Points { get; set; }
        public DateTime DateCreatedUtc { get; set; }
    }
}
