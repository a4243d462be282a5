/*
 * Reads the user's reward points: the current available total and the history list, each through
 * one authorized GET in SendAsync. The constructor passes an optional HttpClient to the base,
 * which otherwise uses its shared client.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Melvalio.Poco.Models.RewardPoints;

namespace Melvalio.SDK.Services
{
    public class RewardPointsService : MelvalioServiceBase
    {
        public RewardPointsService(HttpClient httpClient = null) : base(httpClient)
        {
        }

        public Task<RewardPointsCurrentAvailableModel> GetCurrentAvailableAsync()
        {
            return SendAsync<RewardPointsCurrentAvailableModel>(HttpMethod.Get, "/api/reward-points/current");
        }

        public Task<List<RewardPointsHistoryModel>> GetHistoryAsync()
        {
            return SendAsync<List<RewardPointsHistoryModel>>(HttpMethod.Get, "/api/reward-points/history");
        }
    }
}
