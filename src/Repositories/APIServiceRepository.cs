/*
 * Wraps HTTP calls that return JSON or raw text. GetAsync deserializes a GET response into any
 * type with a parameterless constructor and falls back to a new instance on any failure.
 * basicAuthTask sends a GET with a Basic header built from three joined values.
 * GetSearchResultAsync builds a search URL and returns either the body or the status reason text.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace SelneRix.Repositories
{
    public class APIServiceRepository
    {
        HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            return httpClient;
        }
        /// <summary>
        /// Every exception from the request or from deserialization is caught, so a failed call and
        /// an empty result look the same: both return new T().
        /// </summary>
        protected async Task<T> GetAsync<T>(string url) where T : new()
        {
            var httpClient = CreateHttpClient();

            try
            {
                var response = await httpClient.GetStringAsync(url);
                return await Task.Run(() => { return JsonConvert.DeserializeObject<T>(response); });
            }
            catch
            {
                return new T();
            }
        }

        public static byte[] convertStringtoByteArray(string query, string page, string category_unique_id)
        {
            // For query "cafe", page "2" and id "7", the bytes are those of "cafe:2:7"; a null
            // part joins as empty text.
            return Encoding.UTF8.GetBytes(query + ":" + page + ":" + category_unique_id);
        }

        public static async Task<string> basicAuthTask(string query, string page, string category_unique_id, string apiUrl)
        {
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(convertStringtoByteArray(query, page, category_unique_id)));

                using (var request = new HttpRequestMessage(HttpMethod.Get, apiUrl))
                {
                    request.Headers.Add("ApiKey", "KeyValue");

                    using (var httpResponse = await httpClient.SendAsync(request).ConfigureAwait(false))
                    {
                        var result = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                        return result;
                    }
                }
            }
        }

        public async Task<string> GetSearchResultAsync(string query, string page, string category_unique_id, string apiUrl)
        {
            var httpClient = CreateHttpClient();

            // Only query is escaped, while page and category_unique_id are inserted as given. The
            // relative path resolves against apiUrl, so a base URL without a trailing slash loses
            // its last segment.
            var response = await httpClient.GetAsync(new Uri(new Uri(apiUrl), "search?query=" + Uri.EscapeDataString(query) + "&page=" + page + "&category_unique_id=" + category_unique_id));

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }
            else
            {
                // A failed status returns the reason phrase through the same string return type as
                // a body, so callers must tell the two apart themselves.
                return response.ReasonPhrase;
            }
        }

    }
}
