/*
 * Drives RatingHelper's launch counting and prompt rules against a settings file private to each
 * test. The constructor points the settings at a new temp file and swaps the rating modal and
 * store page delegates for counters; Dispose undoes all three. FirstLaunch seeds a stored
 * RatingModel with a first launch date, and Stored reads the model back to check what the helper
 * persisted.
 */
using System;
using System.IO;
using Melvalio.Shared.Helpers;
using Newtonsoft.Json;
using Plugin.Settings;
using Xunit;

namespace Tests.Shared
{
    public class RatingHelperTests : IDisposable
    {
        /// <summary>
        /// Keeps the previous settings file path so Dispose can put it back.
        /// </summary>
        readonly string _oldFile = Environment.GetEnvironmentVariable("FENVITRA_SETTINGS_FILE");
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own empty file and no stored
        /// rating state leaks between tests.
        /// </summary>
        readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        int _prompts, _storeVisits;

        public RatingHelperTests()
        {
            Environment.SetEnvironmentVariable("FENVITRA_SETTINGS_FILE", _file);
            // The static delegates are replaced with counters so tests see how often each would
            // have fired.
            RatingHelper.ShowRatingModal = (s, e) => _prompts++;
            RatingHelper.GoToStorePage = (s, e) => _storeVisits++;
        }

        public void Dispose()
        {
            // The delegates are static, so they are cleared to stop this instance's counters being
            // called from other tests.
            RatingHelper.ShowRatingModal = null;
            RatingHelper.GoToStorePage = null;
            Environment.SetEnvironmentVariable("FENVITRA_SETTINGS_FILE", _oldFile);
            File.Delete(_file);
        }

        static RatingModel Stored => JsonConvert.DeserializeObject<RatingModel>(CrossSettings.Current.GetValueOrDefault("RatingModel", ""));

        /// <summary>
        /// Writes a RatingModel whose first launch was daysAgo days back, as if the app had been
        /// installed then.
        /// </summary>
        static void FirstLaunch(double daysAgo) => CrossSettings.Current.AddOrUpdateValue("RatingModel",
            JsonConvert.SerializeObject(new RatingModel { DateFirstLaunchUtc = DateTime.UtcNow.AddDays(-daysAgo) }));

        [Fact]
        public void FirstLaunchDateIsRecordedOnce()
        {
            var helper = new RatingHelper();
            helper.RecordAppLaunch();
            var first = Stored.DateFirstLaunchUtc;
            helper.RecordAppLaunch();
            // The second launch keeps the first date and raises the launch count to 2.
            Assert.Equal((first, 2), (Stored.DateFirstLaunchUtc, Stored.NumberOfAppLaunchesSinceFirstLaunch));
        }

        [Fact]
        public void NoPromptWithinTenDays()
        {
            // Nine days is inside the ten-day wait.
            FirstLaunch(9);
            new RatingHelper().CheckShouldShowRating();
            Assert.Equal(0, _prompts);
        }

        [Fact]
        public void PromptAfterTenDaysMovesToTheNextThreshold()
        {
            FirstLaunch(11);
            var helper = new RatingHelper();
            helper.CheckShouldShowRating();
            helper.CheckShouldShowRating();
            // At 11 days the first check prompts and records attempt 1; the second check does not
            // prompt again, so the next threshold lies further out.
            Assert.Equal((1, 1), (_prompts, Stored.PromptAttempt));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void NeverPromptAfterNeverRateOrRateNow(bool rateNow)
        {
            // 200 days is far enough to pass any prompt threshold.
            FirstLaunch(200);
            var helper = new RatingHelper();
            if (rateNow)
                helper.RateNow();
            else
                helper.NeverRate();
            helper.CheckShouldShowRating();
            // Either choice stops all prompts; only RateNow opens the store page, once.
            Assert.Equal((0, rateNow ? 1 : 0), (_prompts, _storeVisits));
        }
    }
}
