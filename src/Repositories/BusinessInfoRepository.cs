/*
 * Posts a business's details as JSON to a fixed listing endpoint and reads a registration result
 * back from the reply. Each call builds a fresh HttpClient that asks for JSON. Any failure,
 * including a non-success status, is caught and recorded in StatusMessage, and the call returns an
 * empty result object instead of throwing.
 */
namespace SelneRix.Repositories
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using SelneRix.Model;

    public class BusinessInfoRepository
    {
        private const string Url = "http://api.bizlistings.example/api/keyID=YOUR_API_KEY/freelisting";

        public string StatusMessage { get; set; }

        HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return httpClient;
        }

        public async Task<BizRegistrationResultModel> InsertFreeListing(BizInfo bizInfo)
        {
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(bizInfo), Encoding.UTF8, "application/json");
                var response = await CreateHttpClient().PostAsync(Url, content);
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<BizRegistrationResultModel>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to send data. {0}", ex.Message);
            }
            // On failure the caller gets a default-constructed result; StatusMessage is set only
            // on that path, and this method never clears it after a later success.
            return new BizRegistrationResultModel();
        }
    }
}
