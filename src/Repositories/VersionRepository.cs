/*
 * Fetches an MDVersion from the web API, going online only when the Connectivity plugin reports a
 * connection. Being offline, a failed request or unreadable JSON all end in a new MDVersion whose
 * Version is null. Only failures record StatusMessage.
 */
using SelneRix.Model;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace SelneRix.Repositories
{
    public class VersionRepository
    {
        const string Url = "http://api.listings.example/api/keyID=YOUR_API_KEY/version";


        public string StatusMessage { get; set; }

        public async Task<MDVersion> GetVersion()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    var response = await CreateHttpClient().GetStringAsync(Url);
                    return JsonConvert.DeserializeObject<MDVersion>(response);
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            // Reached when offline or after a caught exception, so a null Version means no version
            // was read.
            return new MDVersion();
        }

        HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            return httpClient;
        }

    }
}
