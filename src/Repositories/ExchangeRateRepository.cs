/*
 * Downloads the latest currency exchange rates as JSON from a fixed public endpoint and
 * deserializes them into a CurrencyAPIResult. Failures are reported through the inherited
 * StatusMessage.
 */
namespace SelneRix.Repositories
{
    using SelneRix.Model;
    using Newtonsoft.Json;
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;

    public class ExchangeRateRepository : BaseRepository
    {
        private const string Url = @"http://forex.cbm.gov.mm/api/latest";

        public bool CheckConnection()
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                return true;
            }
            return false;
        }

        HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return httpClient;
        }

        /// <summary>
        /// The connectivity flag is not checked first. Any failure returns a fresh
        /// CurrencyAPIResult instead of null, so callers tell failure apart by StatusMessage or by
        /// the result's contents.
        /// </summary>
        public async Task<CurrencyAPIResult> GetLatestCER_FromAPI()
        {
            try
            {
                var result = JsonConvert.DeserializeObject<CurrencyAPIResult>(await CreateHttpClient().GetStringAsync(Url));
                return result;
            }
            catch(Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }
            return new CurrencyAPIResult();
        }
    }
}
