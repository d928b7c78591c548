/*
 * Reads categories in two ways: from the web API as Category objects, and from the local
 * Categories table. The local reads use the connection BaseRepository opens in its constructor, so
 * each new instance also repeats that table setup. Every read catches any exception, records the
 * error text in StatusMessage and returns an empty sequence.
 */
using SelneRix.Model;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace SelneRix.Repositories
{
    public class CategoryRepository : BaseRepository
    {
        const string Url = "http://api.listings.example/api/Categories/?keyID=YOUR_API_KEY&catName={0}";

          
        /// <summary>
        /// Reports the Connectivity plugin's connection state at the moment of the call.
        /// </summary>
        public bool CheckConnection()
        {
            if (CrossConnectivity.Current.IsConnected)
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

        public async Task<IEnumerable<Category>> GetAllCategoryAsyncApi(string catName)
        {
            try
            {
                // A null or empty catName leaves the catName= value blank in the query; any other
                // name is URL-escaped first.
                var response = await CreateHttpClient().GetStringAsync(string.Format(Url, string.IsNullOrEmpty(catName) ? "" : Uri.EscapeDataString(catName)));
                return JsonConvert.DeserializeObject<IEnumerable<Category>>(response);
            }

            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }
            return Enumerable.Empty<Category>();
        }

        public async Task<IEnumerable<Categories>> GetAllCategoryAsync()
        {
            try
            {
                // Code_Order is text, so rows are ordered by string comparison: "10" sorts before
                // "9".
                return await conn.Table<Categories>().OrderBy(c => c.Code_Order).ToListAsync();
            }

            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }
            return Enumerable.Empty<Categories>();
        }

        public async Task<IEnumerable<Categories>> GetCategoryAsyncByName(string name)
        {
            try
            {
                // Matching is a case-insensitive substring test on the English Name only, so
                // "bank" matches both "Banks" and "Food Bank".
                return await conn.Table<Categories>().Where(v => v.Name.ToUpper().Contains(name.ToUpper())).OrderBy(c => c.Code_Order).ToListAsync();
            }

            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }
            return Enumerable.Empty<Categories>();
        }
    }
}
