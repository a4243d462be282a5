/*
 * Base for Melvalio API services. SendAsync builds one JSON request, attaches the stored bearer
 * token when asked, and turns the reply into a typed result or a MelvalioException. It reuses
 * ServiceApiBase's 401 event and error-text parsing, but unlike that class it does no connectivity
 * check or delay.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Brivira.Shared.Helpers;
using FenviTra.Shared.Service;
using Melvalio.Poco.Exceptions;
using Melvalio.SDK.Configuration;
using Newtonsoft.Json;

namespace Melvalio.SDK.Services
{
    /// <summary>
    /// JSON calls to the Melvalio API with the stored bearer token; a failure throws MelvalioException
    /// carrying the server's Message.
    /// </summary>
    public abstract class MelvalioServiceBase
    {
        private static readonly HttpClient SharedClient = new HttpClient();

        private readonly HttpClient _client;

        /// <summary>
        /// Passing null or nothing selects SharedClient, which all such instances then share.
        /// </summary>
        protected MelvalioServiceBase(HttpClient httpClient = null)
        {
            _client = httpClient ?? SharedClient;
        }

        protected async Task<T> SendAsync<T>(HttpMethod method, string path, object body = null, bool authorize = true, bool nullIfNotFound = false)
        {
            using (var request = new HttpRequestMessage(method, MelvalioSdkConfiguration.BaseUrl + path))
            {
                if (body != null)
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                var token = Settings.AccessToken;
                // With authorize false, the request goes out without a token even when one is
                // stored.
                if (authorize && !string.IsNullOrEmpty(token))
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

                HttpResponseMessage response;
                try
                {
                    response = await _client.SendAsync(request);
                }
                catch (HttpRequestException e)
                {
                    // Only HttpRequestException is wrapped; other exceptions, such as a cancelled
                    // or timed-out request, pass through unchanged.
                    throw new MelvalioException("Unable to reach the server.", e);
                }
                using (response)
                {
                    var text = await response.Content.ReadAsStringAsync();
                    if (MelvalioSdkConfiguration.LoggingOn)
                        Trace.WriteLine($"Melvalio {method} {path} -> {(int)response.StatusCode}");
                    // Checked first, so with nullIfNotFound a 404 returns default(T) without an
                    // exception; without the flag, a 404 throws below.
                    if (nullIfNotFound && response.StatusCode == HttpStatusCode.NotFound)
                        return default(T);
                    // No session message is thrown here; after the event, the 401 falls through to
                    // the failure check and throws with the server's text.
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                        ServiceApiBase.RaiseUnauthorized(this);
                    if (!response.IsSuccessStatusCode)
                        throw new MelvalioException(ServiceApiBase.ServerMessage(text) ?? response.ReasonPhrase);
                    // A blank successful body, such as a 204 reply, gives default(T).
                    return string.IsNullOrWhiteSpace(text) ? default(T) : JsonConvert.DeserializeObject<T>(text);
                }
            }
        }
    }
}
