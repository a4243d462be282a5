/*
 * Calls the notifications REST API with one bearer token and reads the base URI and callbacks from
 * GlobalConfig, so NotificationsConfiguration must run before any instance is built. Every public
 * method takes the same path. GetBaseClientAsync runs the ApiCallStarting callback, which may
 * replace the token, then checks connectivity and builds a fresh HttpClient. The request is sent
 * under a Polly retry policy, a non-success status becomes a NotificationException holding the
 * reason phrase, and a JSON body is deserialized where one is expected. The token lives in the
 * instance, so a refreshed token is kept for later calls.
 */
using Notifications.SDK.Configuration;
using Notifications.SDK.Exceptions;
using Notifications.SDK.Extensions;
using Notifications.SDK.Models;
using Plugin.Connectivity;
using Polly;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Notifications.SDK.Service
{
    public class NotificationService
    {
        /// <summary>
        /// Checks run in a set order: a missing base URI is reported before an empty token, so an
        /// unconfigured SDK throws even when a valid token is passed. Null and empty tokens both
        /// fail, with an ArgumentNullException kept as OriginalException.
        /// </summary>
        public NotificationService(string authToken)
        {
            if (GlobalConfig.ApiBaseUri == null)
            {
                throw new NotificationException("Configuration for notifications not completed.  Call Configure on NotificationsConfiguration class and try again", null);
            }

            if (string.IsNullOrEmpty(authToken))
            {
                throw new NotificationException("Authorization Token cannot be empty", new ArgumentNullException(nameof(authToken)));
            }

            AuthToken = authToken;
        }

        #region Private Props
        /// <summary>
        /// Sent as the Bearer header; the constructor sets it, and each non-empty value returned by
        /// the ApiCallStarting callback overwrites it.
        /// </summary>
        string AuthToken { get; set; }
        /// <summary>
        /// Counts retries after the first send, so a request goes out at most three times, waiting
        /// 2 s and then 4 s (2^1, 2^2) between sends, which is 6 s of waiting at most.
        /// </summary>
        int RetryCount = 2;
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds a new client for each public call, which the caller's using block disposes; all
        /// retry attempts of that call share the client and its header.
        /// </summary>
        async Task<HttpClient> GetBaseClientAsync()
        {
            // Must run before the client is built, because the header below copies AuthToken at
            // that moment; the callback runs even when the device then proves to be offline.
            await IsOkToMakeApiCallAsync();

            if (CrossConnectivity.Current.IsConnected)
            {
                // The 200 s timeout applies to each attempt; a timeout surfaces as a task
                // cancellation, which the retry policy does not handle, so it is not retried.
                return new HttpClient
                {
                    BaseAddress = GlobalConfig.ApiBaseUri,
                    Timeout = TimeSpan.FromSeconds(200),
                    DefaultRequestHeaders =
                    {
                        Authorization = new AuthenticationHeaderValue("Bearer",
                            AuthToken),
                        Accept =
                        {
                            new MediaTypeWithQualityHeaderValue("application/json")
                        }
                    }
                };
            }
            else
            {
                // Raised before any request is sent, and the retry policy wraps only the send, so
                // being offline is never retried.
                throw new NotificationException("No internet Connection", null);
            }
        }

        /// <summary>
        /// Lets the host app supply a fresh token before every public call; with no callback
        /// registered it returns at once and the constructor's token is used.
        /// </summary>
        private async Task IsOkToMakeApiCallAsync()
        {
            if (GlobalConfig.Events?.ApiCallStarting == null)
            {
                return;
            }

            // An exception thrown by the callback reaches the public method's caller unchanged,
            // before any client exists.
            var result = await GlobalConfig.Events?.ApiCallStarting?.Invoke();

            // Null and empty results are treated alike: the old token stays in place and the call
            // is aborted.
            if (!string.IsNullOrEmpty(result))
            {
                AuthToken = result;
            }
            else
            {
                NotificationException notificationException = new NotificationException("ApiCallStarting method failed to return a token", null);

                // Only this exception gets a HideError entry in Data, which lets callers tell a
                // failed token fetch from other NotificationExceptions.
                notificationException.Data.Add("HideError", true);

                throw notificationException;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Fetches /api/Notifications as a list of UserNotification objects, including the per-user
        /// metadata fields.
        /// </summary>
        public async Task<List<UserNotification>> GetAllAsync()
        {
            using (var client = await GetBaseClientAsync())

            {
                // The request is started inside the policy, so each retry sends it again.
                Func<Task<HttpResponseMessage>> sendRequest = () => client.GetAsync($"/api/Notifications");

                // Back-off is 2^attempt seconds. Only network failures (WebException, IOException
                // and HttpRequestException) are handled, and any other exception type passes
                // straight through.
                var httpResponse = await Policy
                     .Handle<WebException>()
                     .Or<IOException>().Or<HttpRequestException>()
                     .WaitAndRetryAsync(RetryCount, retryAttempt =>
                     TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                     .ExecuteAsync(async () => await sendRequest());

                // A non-success status raises no exception inside the policy, so it is never
                // retried; only the reason phrase is kept, and the response body is not read.
                if (!httpResponse.IsSuccessStatusCode)
                {
                    throw new NotificationException(httpResponse.ReasonPhrase, new WebException(httpResponse.ReasonPhrase));
                }

                // Json.NET deserialization errors propagate as they are, without being wrapped in
                // NotificationException.
                return await httpResponse.Content.ReadAsAsync<List<UserNotification>>();
            }
        }

        /// <summary>
        /// Same flow as GetAllAsync against /api/Notifications/System, returning plain Notification
        /// objects without UserMetaData.
        /// </summary>
        public async Task<List<Notification>> GetAllSystemAsync()
        {
            using (var client = await GetBaseClientAsync())

            {
                Func<Task<HttpResponseMessage>> sendRequest = () => client.GetAsync($"/api/Notifications/System");

                var httpResponse = await Policy
                    .Handle<WebException>()
                    .Or<IOException>().Or<HttpRequestException>()
                    .WaitAndRetryAsync(RetryCount, retryAttempt =>
                    TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                    .ExecuteAsync(async () => await sendRequest());

                if (!httpResponse.IsSuccessStatusCode)
                {
                    throw new NotificationException(httpResponse.ReasonPhrase, new WebException(httpResponse.ReasonPhrase));
                }

                return await httpResponse.Content.ReadAsAsync<List<Notification>>();
            }
        }

        /// <summary>
        /// The id is placed into the path as given, and a null id yields /api/Notifications/.
        /// </summary>
        public async Task<UserNotification> GetAsync(string id)
        {
            using (var client = await GetBaseClientAsync())

            {
                Func<Task<HttpResponseMessage>> sendRequest = () => client.GetAsync($"/api/Notifications/{id}");

                var httpResponse = await Policy
                    .Handle<WebException>()
                    .Or<IOException>().Or<HttpRequestException>()
                    .WaitAndRetryAsync(RetryCount, retryAttempt =>
                    TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                    .ExecuteAsync(async () => await sendRequest());

                if (!httpResponse.IsSuccessStatusCode)
                {
                    throw new NotificationException(httpResponse.ReasonPhrase, new WebException(httpResponse.ReasonPhrase));
                }

                return await httpResponse.Content.ReadAsAsync<UserNotification>();
            }
        }

        /// <summary>
        /// Fetches /api/Notifications/System/{id} into a Notification, so Json.NET skips any
        /// per-user fields in the body.
        /// </summary>
        public async Task<Notification> GetSystemAsync(string id)
        {
            using (var client = await GetBaseClientAsync())

            {
                Func<Task<HttpResponseMessage>> sendRequest = () => client.GetAsync($"/api/Notifications/System/{id}");

                var httpResponse = await Policy
                    .Handle<WebException>()
                    .Or<IOException>().Or<HttpRequestException>()
                    .WaitAndRetryAsync(RetryCount, retryAttempt =>
                    TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                    .ExecuteAsync(async () => await sendRequest());

                if (!httpResponse.IsSuccessStatusCode)
                {
                    throw new NotificationException(httpResponse.ReasonPhrase, new WebException(httpResponse.ReasonPhrase));
                }

                return await httpResponse.Content.ReadAsAsync<Notification>();
            }
        }

        /// <summary>
        /// Reads the unread total wrapped in an Unread object rather than as a bare int.
        /// </summary>
        public async Task<Unread> UnReadCountAsync()
        {
            using (var client = await GetBaseClientAsync())

            {
                Func<Task<HttpResponseMessage>> sendRequest = () => client.GetAsync($"/api/Notifications/UnreadCount");

                var httpResponse = await Policy
                    .Handle<WebException>()
                    .Or<IOException>().Or<HttpRequestException>()
                    .WaitAndRetryAsync(RetryCount, retryAttempt =>
                    TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                    .ExecuteAsync(async () => await sendRequest());

                if (!httpResponse.IsSuccessStatusCode)
                {
                    throw new NotificationException(httpResponse.ReasonPhrase, new WebException(httpResponse.ReasonPhrase));
                }

                return await httpResponse.Content.ReadAsAsync<Unread>();
            }
        }

        /// <summary>
        /// Sends a GET to /api/Notifications/{id}/MarkAsRead and returns quietly on any success
        /// status, ignoring the body.
        /// </summary>
        public async Task MarkAsReadAsync(string id)
        {
            using (var client = await GetBaseClientAsync())

            {
                Func<Task<HttpResponseMessage>> sendRequest = () => client.GetAsync($"/api/Notifications/{id}/MarkAsRead");

                var httpResponse = await Policy
                    .Handle<WebException>()
                    .Or<IOException>().Or<HttpRequestException>()
                    .WaitAndRetryAsync(RetryCount, retryAttempt =>
                    TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                    .ExecuteAsync(async () => await sendRequest());

                if (!httpResponse.IsSuccessStatusCode)
                {
                    throw new NotificationException(httpResponse.ReasonPhrase, new WebException(httpResponse.ReasonPhrase));
                }

            }
        }

        /// <summary>
        /// Marks every notification as read with a single GET to /api/Notifications/MarkAllAsRead;
        /// completion only means the status was a success code.
        /// </summary>
        public async Task MarkAllAsReadAsync()
        {
            using (var client = await GetBaseClientAsync())

            {
                Func<Task<HttpResponseMessage>> sendRequest = () => client.GetAsync($"/api/Notifications/MarkAllAsRead");

                var httpResponse = await Policy
                    .Handle<WebException>()
                    .Or<IOException>().Or<HttpRequestException>()
                    .WaitAndRetryAsync(RetryCount, retryAttempt =>
                    TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                    .ExecuteAsync(async () => await sendRequest());

                if (!httpResponse.IsSuccessStatusCode)
                {
                    throw new NotificationException(httpResponse.ReasonPhrase, new WebException(httpResponse.ReasonPhrase));
                }

            }
        }

        /// <summary>
        /// Dismisses one notification through GET /api/Notifications/{id}/Dismiss, with the same
        /// retry and status handling as the other calls.
        /// </summary>
        public async Task DismissAsync(string id)
        {
            using (var client = await GetBaseClientAsync())

            {
                Func<Task<HttpResponseMessage>> sendRequest = () => client.GetAsync($"/api/Notifications/{id}/Dismiss");

                var httpResponse = await Policy
                    .Handle<WebException>()
                    .Or<IOException>().Or<HttpRequestException>()
                    .WaitAndRetryAsync(RetryCount, retryAttempt =>
                    TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                    .ExecuteAsync(async () => await sendRequest());

                if (!httpResponse.IsSuccessStatusCode)
                {
                    throw new NotificationException(httpResponse.ReasonPhrase, new WebException(httpResponse.ReasonPhrase));
                }

            }
        }

        /// <summary>
        /// Dismisses all notifications with a single GET to /api/Notifications/DismissAll; a
        /// failure status raises NotificationException as the other calls do.
        /// </summary>
        public async Task DismissAllAsync(string id)
        {
            using (var client = await GetBaseClientAsync())

            {
                Func<Task<HttpResponseMessage>> sendRequest = () => client.GetAsync($"/api/Notifications/DismissAll");

                var httpResponse = await Policy
                    .Handle<WebException>()
                    .Or<IOException>().Or<HttpRequestException>()
                    .WaitAndRetryAsync(RetryCount, retryAttempt =>
                    TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                    .ExecuteAsync(async () => await sendRequest());

                if (!httpResponse.IsSuccessStatusCode)
                {
                    throw new NotificationException(httpResponse.ReasonPhrase, new WebException(httpResponse.ReasonPhrase));
                }

            }
        }
        #endregion
    }
}
