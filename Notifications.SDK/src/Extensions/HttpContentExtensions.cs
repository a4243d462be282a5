/*
 * Reads an HTTP body as a string and deserializes it with Json.NET into the requested type.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;

namespace Notifications.SDK.Extensions
{
    static class HttpContentExtensions
    {
        public static async Task<T> ReadAsAsync<T>(this HttpContent content)
        {
            return JsonConvert.DeserializeObject<T>(await content.ReadAsStringAsync());
        }
    }
}
