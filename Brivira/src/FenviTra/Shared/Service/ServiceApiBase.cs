/*
 * Turns calls from derived services into HTTP requests to the portal, and turns the replies into
 * typed results or exceptions. The protected Get, Post, Put and Delete helpers all go through
 * Send. Send checks connectivity, may pause, attaches the stored bearer token and throws on any
 * failing status. The typed forms then pass the body to Read. The static members supply app-wide
 * values such as the store address and version text, and MelvalioServiceBase also uses
 * ServerMessage to pull readable text from error bodies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Brivira.Shared.Helpers;
using Melvalio.SDK.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;

namespace FenviTra.Shared.Service
{
    /// <summary>
    /// JSON client of the FenviTra portal API. Every address comes from FENVITRA_SERVER_URL, read at call time.
    /// </summary>
    public class ServiceApiBase
    {
        /// <summary>
        /// One client serves every instance and call; per-request data is set only on each
        /// HttpRequestMessage, never on the shared client.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>Pause before each call of a delayed instance (a modal that shows its spinner first).</summary>
        private const int DelayMilliseconds = 100;

        /// <summary>
        /// Set once in the constructor; when true, every Send waits before its request.
        /// </summary>
        private readonly bool _isDelayed;

        /// <summary>Raised when the portal or the Melvalio API answers 401; the call then throws.</summary>
        public static event EventHandler Unauthorized;

        /// <summary>
        /// Internal so that MelvalioServiceBase can raise the same event; the null-conditional call
        /// does nothing when no handler is attached.
        /// </summary>
        internal static void RaiseUnauthorized(object sender) => Unauthorized?.Invoke(sender, EventArgs.Empty);

        public ServiceApiBase(bool isDelayed)
        {
            _isDelayed = isDelayed;
        }

        public static string PortalURL
        {
            get
            {
                var url = System.Environment.GetEnvironmentVariable("FENVITRA_SERVER_URL");
                // A missing or empty variable falls back to a local address. TrimEnd drops every
                // trailing '/', so paths that start with '/' never join into '//'.
                return (string.IsNullOrEmpty(url) ? "http://127.0.0.1:5080" : url).TrimEnd('/');
            }
        }

        public static string StoreUrl => PortalURL + "/store/checkout";

        public static MelvalioEnvironment Environment => MelvalioEnvironment.Production;

        public static string ClientId => "FenviTra.Android";

        public static string AppVersion => "Version " + typeof(ServiceApiBase).Assembly.GetName().Version.ToString(3);

        public static decimal SubscriptionEditionPrice => 29.99m;

        public static string RedemptionText => "Scan the QR code on your redemption card";

        public static bool IsLoggedIn()
        {
            // Only checks that a token is stored, so an expired token still counts as logged in
            // here.
            return !string.IsNullOrEmpty(Settings.AccessToken);
        }

        /// <summary>"?k=v&amp;..." with escaped keys and values; "" when there are none.</summary>
        public static string BuildQueryString(Dictionary<string, object> parameters)
        {
            if (parameters == null || parameters.Count == 0)
                return "";
            // Values go through Convert.ToString with the invariant culture, so 1.5m becomes "1.5"
            // on any device, and a null value gives "k=". Example: {q: "a b", n: 2} gives
            // "?q=a%20b&n=2".
            return "?" + string.Join("&", parameters.Select(p =>
                Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture) ?? "")));
        }

        protected Task Get(string url, Dictionary<string, object> query) => Send(HttpMethod.Get, url + BuildQueryString(query), null);

        protected async Task<T> Get<T>(string url, Dictionary<string, object> query = null) => Read<T>(await Send(HttpMethod.Get, url + BuildQueryString(query), null));

        protected Task Post(string url, object body) => Send(HttpMethod.Post, url, body);

        protected async Task<T> Post<T>(string url, object body) => Read<T>(await Send(HttpMethod.Post, url, body));

        protected Task Put(string url, object body) => Send(HttpMethod.Put, url, body);

        protected Task Delete(string url, Dictionary<string, object> query) => Send(HttpMethod.Delete, url + BuildQueryString(query), null);

        private async Task<string> Send(HttpMethod method, string url, object body)
        {
            // Checked before the delay, so an offline device fails at once and no request is sent.
            if (!CrossConnectivity.Current.IsConnected)
                throw new Exception("No internet connection.");
            if (_isDelayed)
                await Task.Delay(DelayMilliseconds);

            using (var request = new HttpRequestMessage(method, PortalURL + url))
            {
                if (body != null)
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                // The token is read for each request, so a login or logout between calls changes
                // the next request.
                if (IsLoggedIn())
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Settings.AccessToken);

                using (var response = await Client.SendAsync(request))
                {
                    var text = await response.Content.ReadAsStringAsync();
                    // Handled before the general failure check, so the event fires and the caller
                    // gets a session message instead of the server's text.
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        RaiseUnauthorized(this);
                        throw new Exception("Your session has expired. Please log in again.");
                    }
                    if (!response.IsSuccessStatusCode)
                        throw new Exception(ServerMessage(text) ?? response.ReasonPhrase);
                    return text;
                }
            }
        }

        /// <summary>The "Message" of a JSON error body, else the body itself (null when blank).</summary>
        internal static string ServerMessage(string body)
        {
            try
            {
                // Example: {"message":"Code used"} gives Code used, because the key match ignores
                // case; a JSON array or plain value is not a JObject and falls through.
                var message = (JToken.Parse(body) as JObject)?.GetValue("Message", StringComparison.OrdinalIgnoreCase);
                if (message != null)
                    return message.ToString();
            }
            catch (JsonException)
            {
            }
            // Non-JSON text such as Bad Gateway makes the parse throw and is returned as it is
            // here.
            return string.IsNullOrWhiteSpace(body) ? null : body;
        }

        /// <summary>
        /// For a string result, a body of hello comes back as it is, while "hello" in quotes is
        /// deserialized to hello; an empty body returns "" because it does not start with a quote.
        /// </summary>
        private static T Read<T>(string text)
        {
            // A string result may come as plain text rather than a JSON string.
            if (typeof(T) == typeof(string) && !text.TrimStart().StartsWith("\""))
                return (T)(object)text;
            // For other types, a blank body gives default(T), such as null for classes or 0 for
            // int, instead of a deserialization error.
            return string.IsNullOrWhiteSpace(text) ? default(T) : JsonConvert.DeserializeObject<T>(text);
        }
    }
}
