/*
 * Holds the user's currently available point total.
 */
namespace Melvalio.Poco.Models.RewardPoints
{
    public class RewardPointsCurrentAvailableModel
    {
        public int Points { get; set; }
    }
}
