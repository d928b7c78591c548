/*
 * Fetches event lists as JSON from a remote endpoint, using name and date as path segments. When
 * the device has no connection, it returns an empty sequence without making a request. This class
 * does not derive from BaseRepository and catches no exceptions, so network and parsing errors
 * reach the caller.
 */
namespace SelneRix.Repositories
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using SelneRix.Model;

    public class MyTelbeniaRepository
    {
        private const string Url = @"http://api.cityevents.example/{0}/{1}";

        public bool CheckConnection()
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                return true;
            }
            return false;
        }

        public async Task<IEnumerable<MyTelbeniaEvent>> GetAll(string name, string date)
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // Name and date are placed into the path as given, with no URL escaping.
                var result = JsonConvert.DeserializeObject<IEnumerable<MyTelbeniaEvent>>(await CreateHttpClient().GetStringAsync(string.Format(Url, name, date)));
                return result;
            }
            
            return Enumerable.Empty<MyTelbeniaEvent>();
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
