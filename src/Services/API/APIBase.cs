/*
 * HTTP helpers the API classes inherit: a GET parses the body as JSON and deserializes it, and a
 * POST serializes the body as JSON and deserializes the reply.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace DorroLix.Services.API
{
    /// <summary>
    /// JSON over HTTP for the API classes: the URL is string.Format(format, args); a failed connection or
    /// an error status surfaces as HttpRequestException.
    /// </summary>
    public class APIBase
    {
        /// <summary>
        /// One static HttpClient serves every API instance, so its connections are reused instead
        /// of being opened per call.
        /// </summary>
        static readonly HttpClient client = new HttpClient();

        protected async Task<JToken> GetJsonObjectFrom(string format, params object[] args) =>
            JToken.Parse(await client.GetStringAsync(string.Format(format, args)));

        protected async Task<T> GetObjectFrom<T>(string format, params object[] args) =>
            DeserializeTo<T>(await GetJsonObjectFrom(format, args));

        protected async Task<TResult> PostObjectTo<TResult, TBody>(string format, TBody body, params object[] args)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = await client.PostAsync(string.Format(format, args), content);
            // Turns a non-success status into HttpRequestException before the body is read, as
            // GetStringAsync does for GETs.
            response.EnsureSuccessStatusCode();
            return DeserializeTo<TResult>(JToken.Parse(await response.Content.ReadAsStringAsync()));
        }

        protected T DeserializeTo<T>(JToken token) => token.ToObject<T>();
    }
}
