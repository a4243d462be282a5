/*
 * Keeps rating-prompt state as one JSON-serialized RatingModel under the "RatingModel" settings
 * key and decides when to ask for a store rating. Each public method loads the model, changes it,
 * then saves it back. RecordAppLaunch stamps the first launch date and counts launches.
 * CheckShouldShowRating raises ShowRatingModal once the days since that date pass the current
 * threshold. NeverRate and RateNow set flags that stop later prompts, and RateNow also raises
 * GoToStorePage.
 */
using System;
using Newtonsoft.Json;
using Plugin.Settings;

namespace Melvalio.Shared.Helpers
{
    public class RatingHelper
    {
        /// <summary>
        /// Thresholds in days, indexed by PromptAttempt. The int.MaxValue entry can never be
        /// exceeded, so PromptAttempt stops at 3 and the index stays in range.
        /// </summary>
        public static readonly int[] PromptDays = {10, 50, 100, int.MaxValue};

        public static EventHandler ShowRatingModal { get; set; }

        public static EventHandler GoToStorePage { get; set; }

        public RatingHelper()
        {
        }

        public void CheckShouldShowRating()
        {   
            var model = GetRatingModel();

            if(!(model.DateFirstLaunchUtc.HasValue) || model.ChooseNotToRate || model.HasAlreadyRated)
            {
                return;
            }

            // Example: 12 days after first launch with PromptAttempt 0, 12 > 10 prompts and moves
            // the next threshold to 50.
            var daySinceLaunch = (DateTime.UtcNow - model.DateFirstLaunchUtc.Value).TotalDays;
            var daysRequired = PromptDays[model.PromptAttempt];
            if(daySinceLaunch > daysRequired)
            {
                // Saving the incremented attempt before raising the event stops the same threshold
                // from prompting again on the next check.
                model.PromptAttempt++;
                SaveRatingModel(model);
                ShowRatingModal?.Invoke(this, EventArgs.Empty);
            }
            
        }

        public void NeverRate()
        {
            var model = GetRatingModel();
            model.ChooseNotToRate = true;
            SaveRatingModel(model);
        }


        public void RemdinMeLater()
        {
        }


        public void RateNow()
        {
            var model = GetRatingModel();
            model.HasAlreadyRated = true;
            SaveRatingModel(model);
            GoToStorePage?.Invoke(this, EventArgs.Empty);
        }

        public void RecordAppLaunch()
        {
            var model = GetRatingModel();
            // The ?? keeps an existing date, so only the first recorded launch sets it.
            model.DateFirstLaunchUtc = model.DateFirstLaunchUtc ?? DateTime.UtcNow;
            model.NumberOfAppLaunchesSinceFirstLaunch++;
            SaveRatingModel(model);
        }

        private RatingModel GetRatingModel()
        {
            RatingModel value = null;
            try
            {
                value = JsonConvert.DeserializeObject<RatingModel>(CrossSettings.Current.GetValueOrDefault("RatingModel", ""));
            }
            catch
            {
            }
            // Missing or unparsable stored JSON falls back to a fresh model dated now.
            value = value ?? new RatingModel { DateFirstLaunchUtc = DateTime.UtcNow };

            return value;
        }

        private void SaveRatingModel(RatingModel model)
        {
            CrossSettings.Current.AddOrUpdateValue("RatingModel", JsonConvert.SerializeObject(model));
        }

        public static string RatingMessage { get => "If you enjoy using the app please take a momment to rate it on the store."; }

        public static string DontRateButton { get => "No don't ask again"; }
        public static string RemindMeLaterButton { get => "Remind me later"; }
        public static string RateNowButton { get => "Rate Now"; }
    }

    public class RatingModel
    {
        public DateTime? DateFirstLaunchUtc { get; set; }
        public int NumberOfAppLaunchesSinceFirstLaunch { get; set; }
        public int PromptAttempt { get; set; }
        public bool ChooseNotToRate { get; set; }
        public bool HasAlreadyRated { get; set; }
    }
}
