/*
 * Wraps the app's server calls in one class: sign-in, registration, checkout links, profile and
 * purchase calls, catalog browsing, favorites, range logs, notes, errata and push notifications.
 * Most methods are single calls to the inherited Get, Post, Put and Delete helpers, given a path
 * and a query dictionary. A few methods combine several calls, such as grouping bullet guide
 * records or joining reloading sections with their calibers. Register and RefreshTokenSuccess
 * instead use their own HttpClient, with a connectivity check and a Polly retry policy.
 * ContinueWithoutLogin and Register both end in Login, which loads the current user and registers
 * that user's Id for push notifications. State shared between calls lives in device settings
 * ("Unregistered", "ApplicationUserId") and in the static NotificationsUpdated handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Melvalio.Poco.Enums;
using Melvalio.Poco.Models.Users;
using Plugin.Settings;
using Melvalio.SDK.Services;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Melvalio.Poco.Exceptions;
using Plugin.PushNotifications;
using Plugin.Connectivity;
using FenviTra.Shared.Models;
using Melvalio.Poco.Models.Catalog;
using FenviTra.Poco.Models;
using Melvalio.Poco.Models.RewardPoints;
using Melvalio.Poco.Models.InAppPurchases;
using Melvalio.Poco.Models.Authentication;
using Polly;
using Notifications.SDK.Service;
using Notifications.SDK.Models;

namespace FenviTra.Shared.Service
{
    /// <summary>
    /// Get, Post, Put, Delete, BuildQueryString, StoreUrl and PortalURL are used here without
    /// qualification, so they come from ServiceApiBase.
    /// </summary>
    public class ServiceApi : ServiceApiBase
    {
        /// <summary>
        /// Static, so every ServiceApi instance raises the same handler, and subscribers hear
        /// GetNotifications calls from any instance. The bool is true when at least one
        /// notification is unread. It stays null until something subscribes, which is why it is
        /// raised with ?.Invoke.
        /// </summary>
        public static EventHandler<bool> NotificationsUpdated;

        public ServiceApi(bool isDelayed = false, bool isTest = false, bool useNotifications = false) : base(isDelayed)
        {
            //This method can stay empty
        }

        /// <summary>
        /// Reads the "Unregistered" setting written by ContinueWithoutLogin. A missing or empty
        /// value counts as registered. Any non-empty value, such as the "True" stored there, counts
        /// as unregistered.
        /// </summary>
        public static bool RegisteredUser()
        {
            return string.IsNullOrEmpty(CrossSettings.Current.GetValueOrDefault("Unregistered", ""));
        }

        public async Task ContinueWithoutLogin()
        {
            string user = "anonymous@catalog.example";
            string pass = "ANONYMOUS_USER_PASSWORD";

            // The flag is written before Login runs, so RegisteredUser reports false even if the
            // anonymous sign-in then throws.
            CrossSettings.Current.AddOrUpdateValue("Unregistered", "True");
            await Login(user, pass);
        }

        /// <summary>
        /// Signs in and then registers the device for push notifications under the signed-in user's
        /// Id. Portal errors come back as a plain Exception carrying only HumanReadableMessage, so
        /// callers must catch Exception rather than MelvalioException.
        /// </summary>
        public async Task Login(string username, string password)
        {
            try
            {
                await new AuthenticationService().LoginAsync(username, password);
            }
            catch (MelvalioException he)
            {
                throw new Exception(he.HumanReadableMessage);
            }
            //need call up to get myself to get my ID for Push notifications
            var personal = await GetCurrentUserInfoAsync();
            CrossPushNotifications.Current.Register(new string[] { personal.Id });
        }

        /// <summary>
        /// Builds a store checkout link that carries the current access token in its query. The id
        /// goes under either caliberId or editionId, never both. isQrCode is added only when it is
        /// true. For example, (Points, "abc") yields parameters type=Points, caliberId=abc,
        /// token=…, appended to StoreUrl by BuildQueryString.
        /// </summary>
        public static string GetCheckoutURL(ProductType type, string id = "", bool isEdition = false, bool isQrCode = false)
        {
            var token = new AuthenticationService().GetCurrentAccessToken();
            var parameters = new Dictionary<string, object>();
            parameters.Add("type", type);
            if (!isEdition)
            {
                parameters.Add("caliberId", id);
            }
            else
                parameters.Add("editionId", id);

            if(isQrCode)
            {
                parameters.Add("isQrCode", true);
            }

            parameters.Add("token", token.AccessToken);
            var sParam = BuildQueryString(parameters);
            return StoreUrl + sParam;
        }

        /// <summary>
        /// Same as GetCheckoutURL, but the type is always Points and several caliber ids travel as
        /// one value. The ids are joined with a comma and a space, so ["a","b"] becomes "a, b".
        /// </summary>
        public static string GetCheckoutURLMulti(List<string> ids)
        {
            var token = new AuthenticationService().GetCurrentAccessToken();
            var parameters = new Dictionary<string, object>
            {
                { "type", ProductType.Points },
                { "caliberIds", string.Join(", ", ids) },
                { "token", token.AccessToken }
            };
            var sParam = BuildQueryString(parameters);
            return StoreUrl + sParam;
        }

        /// <summary>
        /// Fetches the signed-in user's info on a thread-pool task after a 30 ms delay. It saves
        /// the user's Id under "ApplicationUserId" before returning it. A MelvalioException is
        /// rethrown as a plain Exception holding its readable message.
        /// </summary>
        public async Task<MyInfoViewModel> GetCurrentUserInfoAsync()
        {

            return await Task.Run(async () => {
                try
                {
                    await Task.Delay(30);
                    MyInfoViewModel vm = await new UserService().GetMyInfoAsync();

                    // Store myself ID
                    CrossSettings.Current.AddOrUpdateValue("ApplicationUserId", vm.Id);

                    return vm;
                }
                catch (MelvalioException he)
                {
                    throw new Exception(he.HumanReadableMessage);
                }
            });
        }

        #region Melvalio portal service calls

        public async Task ForgotPassword(string email)
        {
            await new AuthenticationService().RequestPasswordResetAsync(email);
        }


        /// <summary>
        /// Reports a completed token refresh to the portal, sending the new token as a bearer
        /// header and the old token in the query string. The request is made only when the device
        /// reports a connection; otherwise it throws "No internet connection." The HttpClient is
        /// disposed when the method ends.
        /// </summary>
        public async Task RefreshTokenSuccess(string accessToken, string oldToken)
        {
            using HttpClient httpClient = new HttpClient
            {
                BaseAddress = new Uri(PortalURL)
            };
            httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

            if (CrossConnectivity.Current.IsConnected)
            {
                // The full URL is absolute, so it is used as given and BaseAddress plays no part
                // in it.
                Func<Task<HttpResponseMessage>> task = () => httpClient.GetAsync(PortalURL + "/api/account/TokenRefreshSuccess?oldToken=" + oldToken);

                // Up to two retries on a network failure (WebException, IOException or
                // HttpRequestException), each sending the request again after 2^attempt seconds:
                // 2 s and then 4 s. Other exceptions propagate at once.
                HttpResponseMessage response = await Policy.Handle<System.Net.WebException>()
          .Or<System.IO.IOException>().Or<HttpRequestException>().WaitAndRetryAsync(2, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
          .ExecuteAsync(async () =>
          {
              return await task();
          });
                string results = await response.Content.ReadAsStringAsync();

                // An error status is not retried, since the policy only reacts to exceptions. The
                // body's "error" property becomes the message of a WebException.
                if (!response.IsSuccessStatusCode)
                {
                    JObject errorObject = JsonConvert.DeserializeObject<JObject>(results);
                    throw new WebException(errorObject["error"].ToString());
                }
            }
            else
            {
                throw new Exception("No internet connection.");
            }
        }

        /// <summary>
        /// Creates an account through a form post and then signs the new user in with the same
        /// credentials. The Id field is sent, and the RegisterAnonymous endpoint used, only when
        /// isAnonymousApple is true. The method returns the token response from registration, not
        /// from the later login.
        /// </summary>
        public async Task<AccessTokenResponse> Register(string username, string firstName, string lastName, string password,
            string confirmPassword, bool receiveUpdates, string melvalioUserId = null, bool isAnonymousApple = false)
        {
            using HttpClient httpClient = new HttpClient
            {
                BaseAddress = new Uri(PortalURL)
            };

            var loginData = new List<KeyValuePair<string, string>>();

            loginData.Add(new KeyValuePair<string, string>("Email", username));
            loginData.Add(new KeyValuePair<string, string>("Password", password));
            loginData.Add(new KeyValuePair<string, string>("ConfirmPassword", confirmPassword));
            loginData.Add(new KeyValuePair<string, string>("FirstName", firstName));
            loginData.Add(new KeyValuePair<string, string>("LastName", lastName));
            // bool.ToString() sends "True" or "False".
            loginData.Add(new KeyValuePair<string, string>("ShouldReceiveMarketingUpdates", receiveUpdates.ToString()));

            if (isAnonymousApple)
            {
                loginData.Add(new KeyValuePair<string, string>("Id", melvalioUserId));
            }

            AccessTokenResponse results;

            if (CrossConnectivity.Current.IsConnected)
            {
                Func<Task<HttpResponseMessage>> task = () => httpClient.PostAsync(PortalURL + (isAnonymousApple ? "/api/Account/RegisterAnonymous" : "/api/Account/Register"), new FormUrlEncodedContent(loginData));
                // Same retry rule as in RefreshTokenSuccess: two retries, after 2 s and then 4 s,
                // each posting the form again.
                var response = await Policy.Handle<WebException>()
                .Or<System.IO.IOException>().Or<HttpRequestException>().WaitAndRetryAsync(2, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                .ExecuteAsync(async () =>
               {
                   return await task();
               }); ;
                var body = await response.Content.ReadAsStringAsync();

                if (!response.IsSuccessStatusCode)
                {
                    // Collects the first entry of each property in the error body, one per line.
                    // For example, {"Email":["Taken"],"Password":["Too short"]} becomes
                    // "Taken\nToo short" after the trailing newline is trimmed. The result is
                    // thrown as a WebException.
                    var errorObject = JsonConvert.DeserializeObject<JObject>(body);
                    var exceptionMessage = "";
                    foreach (var prop in errorObject)
                    {
                        exceptionMessage += prop.Value.FirstOrDefault()?.ToString() + "\n";
                    }

                    exceptionMessage = exceptionMessage.Trim();
                    throw new WebException(exceptionMessage);
                }

                results = JsonConvert.DeserializeObject<AccessTokenResponse>(body);
            }
            else
            {
                throw new Exception("No internet connection.");
            }

            // A success body that deserializes to null (for example, the literal null) stops here,
            // before Login is attempted.
            if (results == null)
            {
                throw new NullReferenceException("Results should not be null");
            }

            // Signing in here also registers the new account for push notifications, through
            // Login.
            await Login(username, password);
            return results;
        }
        #endregion
        #region Profile

        public async Task UpdateProfileAsync(UserViewModel model)
        {
            await Put("/api/Users", model);
        }

        public async Task UpdatePasswordAsync(UpdatePasswordModel model)
        {
            await Post<string>("/api/Users/UpdatePassword", model);
        }

        public async Task<RewardPointsCurrentAvailableModel> AddPointAsync()
        {
            return await Get<RewardPointsCurrentAvailableModel>("/api/Users/AddPoint");
        }


        /// <summary>
        /// The date is wrapped in ValueWrapper so it is sent as an object rather than a bare value.
        /// </summary>
        public async Task UpdateInAppSubscriptionAsync(DateTime subscriptionExpirationDateUtc)
        {
            await Put("/api/Users/InAppSubscription", new ValueWrapper<DateTime>(subscriptionExpirationDateUtc));
        }

        public async Task<AppleVerifiedReceiptViewModel> VerifyApplePurchaseAsync(AppleReceipt receipt)
        {
            return await Post<AppleVerifiedReceiptViewModel>("/api/InAppPurchases/VerifyAppleReceipt", receipt);
        }
               
        public async Task<CodeRedemptionViewModel> ValidateCodeAsync(CodeRedemptionViewModel model)
        {
            return await Post<CodeRedemptionViewModel>("/api/CodeRedemption/ValidateCode", model);
        }

        public async Task<string> RedeemCodeAsync(CodeRedemptionViewModel model)
        {
            return await Post<string>("/api/CodeRedemption/Redeem", model);
        }

        public async Task<bool> CheckSubscriptionAsync()
        {
            return await Get<bool>("/api/Users/CheckSubscription");
        }

        public async Task CancelSubscriptionAsync(string email)
        {
            await Get("/api/Users/CancelSubscription", new Dictionary<string, object> { { "email", email } });
        }
        #endregion
        #region Catalog

        public async Task<List<EditionRecord>> GetEditions()
        {
            return await Get<List<EditionRecord>>("/api/Editions/MobileGrid");
        }

        public async Task<EditionViewModel> GetEdition(string id)
        {
            return await Get<EditionViewModel>("/api/Editions/" + id);
        }


        public async Task UnlockEdition(string id)
        {
            await Get("/api/Editions/UnlockEdition", new Dictionary<string, object> { { "id", id } });
        }

        public async Task<bool> IsEditionOwned(string id)
        {
            return await Get<bool>("/api/Editions/IsOwned", new Dictionary<string, object> { { "id", id } });
        }

        public async Task<EditionStatus> GetEditionStatusAsync(string editionId)
        {
            return await Get<EditionStatus>("/api/Editions/EditionStatus", new Dictionary<string, object> { { "editionId", editionId } });
        }

        /// <summary>
        /// Asks for version 2 of the mobile section list and sorts it by SortOrder ascending.
        /// OrderBy is stable, so sections with equal SortOrder keep the server's order.
        /// </summary>
        public async Task<List<SectionMobileViewModel>> GetSections(string editionId, bool isHomeScreen = false)
        {
            var retVal = await Get<List<SectionMobileViewModel>>("/api/Sections/MobileList", new Dictionary<string, object> {
            { "editionId", editionId },{ "isHomeScreen", isHomeScreen },{ "version", 2 }});
            return retVal.OrderBy(i => i.SortOrder).ToList();
        }

        public async Task<List<SectionMobileViewModel>> GetReloadingDataSections(string editionId)
        {
            return await Get<List<SectionMobileViewModel>>("/api/Sections/ReloadingSections", new Dictionary<string, object> {
            { "editionId", editionId }});
        }

        public async Task<SectionViewModel> GetSection(string id)
        {
            return await Get<SectionViewModel>("/api/Sections", new Dictionary<string, object> { { "id", id } });
        }

        public async Task<FileUploadViewModel> GetFreeSection(string id)
        {
            return await Get<FileUploadViewModel>("/api/PdfCollection", new Dictionary<string, object> { { "id", id } });
        }

        public async Task<List<FileUploadViewModel>> GetFreeSections(string sectionId)
        {
            return await Get<List<FileUploadViewModel>>("/api/PdfCollection/Grid", new Dictionary<string, object> { { "sectionId", sectionId } });
        }


        public async Task<List<BulletGuideCaliberRecord>> GetBulletGuideSections(string sectionId)
        {
            return await Get<List<BulletGuideCaliberRecord>>("/api/Calibers/BulletGuideMobile", new Dictionary<string, object> { { "sectionId", sectionId } });
        }

        /// <summary>
        /// Builds a flat list in which header items carry only Header and the other items each
        /// carry one record. If any record is Rifle, the list is a single "Rifle Bullets" header
        /// followed by every record, whatever its type. Otherwise it is a Handgun header with its
        /// records, then a Lead Handgun header with its records. Records of any other type are left
        /// out, and both headers appear even when their group is empty. For example, [Handgun A,
        /// Lead Handgun B] gives [Handgun header, A, Lead header, B].
        /// </summary>
        public async Task<List<BulletGuideListItem>> GetGroupedBulletGuideSection(string sectionId)
        {
            var records = await GetBulletGuideSections(sectionId);
            var list = new List<BulletGuideListItem>();

            if (records.Any(i => i.Type == "Rifle"))
            {
                list.Add(new BulletGuideListItem() { Header = "Rifle Bullets" });
                list.AddRange(records.Select(i => new BulletGuideListItem() { BulletGuideCaliberRecord = i }));
            }
            else
            {
                list.Add(new BulletGuideListItem() { Header = "Handgun Bullets" });
                list.AddRange(records.Where(i => i.Type == "Handgun").Select(i => new BulletGuideListItem() { BulletGuideCaliberRecord = i}));
                list.Add(new BulletGuideListItem() { Header = "Lead Handgun Bullets" });
                list.AddRange(records.Where(i => i.Type == "Lead Handgun").Select(i => new BulletGuideListItem() { BulletGuideCaliberRecord = i}));
            }

            return list;
        }
        
        public async Task<List<BulletRecord>> GetBulletGuideRecords(string caliberId)
        {
            return await Get<List<BulletRecord>>("/api/Bullets/BulletGuideMobile", new Dictionary<string, object> { { "caliberId", caliberId } });
        }


        public async Task<List<CaliberMobileViewModel>> GetCaliberRecords(string sectionId)
        {
            return await Get<List<CaliberMobileViewModel>>("/api/Calibers/MobileList", new Dictionary<string, object> { { "sectionId", sectionId } });
        }

        /// <summary>
        /// Calls the server once for the section list and then once per section, one after another,
        /// so n sections cost n+1 requests. Each section adds a header item holding SectionName,
        /// followed by that section's calibers, keeping the server's section order.
        /// </summary>
        public async Task<List<ReloadingDataListItem>> GetGroupedReloadingDataCalibers(string editionId)
        {
            var sections = await GetReloadingDataSections(editionId);
            var caliberList = new List<ReloadingDataListItem>();

            foreach (var section in sections)
            {
                var calibers = await GetCaliberRecords(section.Id);
                caliberList.Add(new ReloadingDataListItem() { SectionName = section.Name });
                caliberList.AddRange(calibers.Select(i => new ReloadingDataListItem() { CaliberMobileViewModel = i }));
            }

            return caliberList;
        }

        public async Task<CaliberMobileViewModel> GetCaliber(string caliberId)
        {
            return await Get<CaliberMobileViewModel>("/api/Calibers/GetCaliber", new Dictionary<string, object> { { "id", caliberId } });
        }

        public async Task<List<GrainViewModel>> GetGrains(string caliberId)
        {
            return await Get<List<GrainViewModel>>("/api/Grains/MobileList", new Dictionary<string, object> { { "caliberId", caliberId } });
        }

        public async Task<List<GrainBulletRecord>> GetGrainBullets(string grainId)
        {
            return await Get<List<GrainBulletRecord>>("/api/GrainBullets/MobileList", new Dictionary<string, object> { { "grainId", grainId } });
        }


        public async Task<VelocityTable> GetVelocityTable(string grainId)
        {
            return await Get<VelocityTable>("/api/PowderEntries/MobileList", new Dictionary<string, object> { { "grainId", grainId } });
        }
        #endregion

        #region Favorites

        public async Task SetFavoriteCaliber(string caliberId)
        {
            await Get("/api/Calibers/FavoriteAdd", new Dictionary<string, object> { { "caliberId", caliberId } });
        }

        /// <summary>
        /// Adding a favorite is a Get with caliberId, while removal is a Delete keyed by id.
        /// </summary>
        public async Task RemoveFavoriteCaliber(string id)
        {
            await Delete("/api/Calibers/RemoveFavorite", new Dictionary<string, object> { { "id", id } });
        }

        public async Task<List<CaliberMobileViewModel>> GetFavorites()
        {
            return await Get<List<CaliberMobileViewModel>>("/api/Calibers/FavoritesList");
        }
        #endregion
        #region Purchased

        public async Task SetPurchasedCaliber(string caliberId)
        {
            await Get("/api/Calibers/PurchasedAdd", new Dictionary<string, object> { { "caliberId", caliberId } });
        }

        public async Task<List<CaliberMobileViewModel>> GetPurchasedCalibers()
        {
            return await Get<List<CaliberMobileViewModel>>("/api/Calibers/PurchasedList");
        }

        public async Task<int> GetPurchasedCaliberCount(string editionId)
        {
            return await Get<int>("/api/Calibers/PurchasedCount", new Dictionary<string, object> { { "editionId", editionId } });
        }
        /// <summary>
        /// Asks the server to move the given anonymous user's purchases onto the signed-in account.
        /// </summary>
        public async Task MergeAnonymousPurchases(string anonymousUserId)
        {
            await Get("/api/Users/MergeAnonymousPurchases", new Dictionary<string, object> { { "anonymousUserId", anonymousUserId } });
        }
        #endregion

        public async Task<List<CaliberRecord>> GetAllCalibers(string editionId)
        {
            return await Get<List<CaliberRecord>>("/api/Calibers/AllCalibersList/Edition", new Dictionary<string, object> { { "editionId", editionId } });
        }

        #region Range Logs

        public async Task<RangeLogViewModel> GetRangeLog(string id)
        {
            return await Get<RangeLogViewModel>("/api/RangeLogs", new Dictionary<string, object> { { "id", id } });
        }

        public async Task<List<RangeLogViewModel>> GetAllRangeLogs()
        {
            return await Get<List<RangeLogViewModel>>("/api/RangeLogs/GetAll");
        }

        public async Task<List<RangeLogViewModel>> GetRangeLogsByCaliber(string caliberId)
        {
            return await Get<List<RangeLogViewModel>>("/api/RangeLogs/GetByCaliber", new Dictionary<string, object> { { "caliberId", caliberId } });
        }

        /// <summary>
        /// A null or empty Id means the log is new and is created with Post. Any other Id updates
        /// the existing log with Put.
        /// </summary>
        public async Task SaveOrUpdateRangeLog(RangeLogViewModel model)
        {
            if (string.IsNullOrEmpty(model.Id))
            {
                await Post("/api/RangeLogs", model);
            }
            else
            {
                await Put("/api/RangeLogs", model);
            }
        }

        public async Task DeleteRangeLog(string id)
        {
            await Delete("/api/RangeLogs", new Dictionary<string, object> { { "id", id } });
        }
        #endregion

        #region User Notes

        public async Task<UserNoteViewModel> GetUserNote(string id)
        {
            return await Get<UserNoteViewModel>("/api/UserNotes", new Dictionary<string, object> { { "id", id } });
        }

        public async Task<List<UserNoteViewModel>> GetAllUserNotes()
        {
            return await Get<List<UserNoteViewModel>>("/api/UserNotes/GetAll");
        }

        public async Task<List<UserNoteViewModel>> GetUserNotesByCaliber(string caliberId)
        {
            return await Get<List<UserNoteViewModel>>("/api/UserNotes/GetByCaliber", new Dictionary<string, object> { { "caliberId", caliberId } });
        }

        /// <summary>
        /// Same create-or-update rule as SaveOrUpdateRangeLog: no Id means Post, otherwise Put.
        /// </summary>
        public async Task SaveOrUpdateUserNote(UserNoteViewModel model)
        {
            if (string.IsNullOrEmpty(model.Id))
            {
                await Post("/api/UserNotes", model);
            }
            else
            {
                await Put("/api/UserNotes", model);
            }
        }

        public async Task DeleteUserNote(string id)
        {
            await Delete("/api/UserNotes", new Dictionary<string, object> { { "id", id } });
        }
        #endregion

        /// <summary>
        /// Returns the full errata list newest first, sorted by DateCreatedUtc on the device.
        /// </summary>
        public async Task<List<ErrataEntryRecord>> GetErrata()
        {
            var allErrata = await Get<List<ErrataEntryRecord>>("/api/ErrataEntries/Grid");
            return allErrata.OrderByDescending(m => m.DateCreatedUtc).ToList();
        }

        public async Task<ErrataEntryRecord> GetErratum(string id)
        {
            return await Get<ErrataEntryRecord>("/api/ErrataEntries", new Dictionary<string, object> { { "id", id } });
        }

        /// <summary>
        /// Uses the same Grid endpoint as GetErrata, narrowed by caliberId. This list is returned
        /// in server order, unsorted.
        /// </summary>
        public async Task<List<ErrataEntryRecord>> GetErrataByCaliber(string caliberId)
        {
            return await Get<List<ErrataEntryRecord>>("/api/ErrataEntries/Grid", new Dictionary<string, object> { { "caliberId", caliberId } });
        }


        public async Task<List<HomescreenVideoRecord>> GetHomeScreenVideos()
        {
            return await Get<List<HomescreenVideoRecord>>("/api/HomescreenVideos/AllActive");
        }

        #region Push Notifications

        /// <summary>
        /// Fetches the user's info first and discards the result; only the call itself happens
        /// before the notification request. The list is sorted newest first and mapped into
        /// PushNotification, with IsRead true when DateReadUtc has a value and Message taken from
        /// Content. NotificationsUpdated is then raised with whether any notification is unread.
        /// </summary>
        public async Task<List<PushNotification>> GetNotifications()
        {
            await new UserService().GetMyInfoAsync();
            var list = (await new NotificationService(new AuthenticationService().GetCurrentAccessToken().AccessToken).GetAllAsync())
                      .OrderByDescending(i => i.DateCreatedUtc).Select(j => new PushNotification()
                      {
                          IsRead = j.DateReadUtc.HasValue,
                          DateCreatedUtc = j.DateCreatedUtc,
                          Id = j.Id,
                          Title = j.Title,
                          Message = j.Content,
                          MetaData = j.MetaData,
                          UserMetaData = j.UserMetaData
                      }).ToList();

            // True as soon as one notification lacks a read date. An empty list gives false.
            var unread = list.Count(i => !i.IsRead) > 0;
            NotificationsUpdated?.Invoke(this, unread);

            return list;

        }

        /// <summary>
        /// Marks all notifications read on the server but raises no NotificationsUpdated. Listeners
        /// see the change only on the next GetNotifications call.
        /// </summary>
        public async Task MarkNotificationsRead()
        {
            await new NotificationService(new AuthenticationService().GetCurrentAccessToken().AccessToken).MarkAllAsReadAsync();
        }
        #endregion
    }
}
