/*
 * Sends JSON requests over HTTP and reads JSON answers: each public verb method passes its method,
 * URL and optional body to one private sender, which builds the message, sends it through a single
 * HttpClient and deserializes the answer into the caller's type. The verb methods are virtual, so
 * a subclass can replace them.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Dalmeren.Web.WebService
{
    /// <summary>
    /// JSON over HTTP: the request object is serialized with Newtonsoft.Json (a string is sent as
    /// a JSON string) and the response body is deserialized into T. A status other than success
    /// throws HttpRequestException.
    /// </summary>
    public class ClientJson
    {
        /// <summary>
        /// Shared by every instance and every call, so all requests go through the same client and
        /// its connections.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();

        public virtual async Task<T> PostAsync<T>(string url, object request)
        {
            return await SendAsync<T>(HttpMethod.Post, url, request).ConfigureAwait(false);
        }

        public virtual async Task<T> PutAsync<T>(string url, object request)
        {
            return await SendAsync<T>(HttpMethod.Put, url, request).ConfigureAwait(false);
        }

        public virtual async Task<T> GetAsync<T>(string url)
        {
            return await SendAsync<T>(HttpMethod.Get, url, null).ConfigureAwait(false);
        }

        public virtual async Task<T> DeleteAsync<T>(string url)
        {
            return await SendAsync<T>(HttpMethod.Delete, url, null).ConfigureAwait(false);
        }

        private static async Task<T> SendAsync<T>(HttpMethod method, string url, object request)
        {
            using (var message = new HttpRequestMessage(method, url))
            {
                // GET and DELETE pass null here, so they send no body and no content type.
                if (request != null)
                    message.Content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");

                using (var response = await httpClient.SendAsync(message).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return JsonConvert.DeserializeObject<T>(json);
                }
            }
        }
    }
}
