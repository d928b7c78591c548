/*
 * Reads township lists from the local database through the inherited conn and searches townships
 * by name through a remote API. Each method catches any exception, stores its message in
 * StatusMessage, and returns an empty sequence. The local queries sort by Code_Order ascending.
 */
namespace SelneRix.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using SelneRix.Model;
    using Newtonsoft.Json;

    public class TownshipRepository : BaseRepository
    {
        /// <summary>
        /// The name is URL-escaped into the Name parameter, and a null or empty name is sent as an
        /// empty value.
        /// </summary>
        private const string Url = "http://api.bizlistings.example/api/Township/?keyID=YOUR_API_KEY&Name={0}";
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
        /// Connectivity is not checked here. When offline, the request throws, the exception is
        /// caught, and an empty sequence comes back.
        /// </summary>
        public async Task<IEnumerable<Township>> GetAllTownshipsAsyncApi(string tspName)
        {
            try
            {
                var result = JsonConvert.DeserializeObject<IEnumerable<Township>>(await CreateHttpClient().GetStringAsync(string.Format(Url, string.IsNullOrEmpty(tspName) ? "" : Uri.EscapeDataString(tspName))));
                return result;
            }
            catch (Exception ex)
            {

                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return Enumerable.Empty<Township>();
        }

        public async Task<IEnumerable<Townships>> GetAllTownshipAsync()
        {
            try
            {
                // Returns every township of one fixed division plus every other township that has
                // at least one business. The IN test lists each township once even if it has many
                // businesses. string.Format has no arguments here, so the text is used unchanged.
                string query = string.Format("SELECT * FROM Townships WHERE Division_ID='24C8A4F0-1780-4593-8BDF-8F3D966B0A42'  OR Township_ID IN(SELECT DISTINCT Township_ID FROM Businesses)  ORDER BY Code_Order ASC");
                var result = await conn.QueryAsync<Townships>(query);
                return result;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }


            return Enumerable.Empty<Townships>(); ;
        }

        public async Task<IEnumerable<Townships>> GetYDTspAsync()
        {
            try
            {
                // Every township, with no filter.
                string query = string.Format("SELECT * FROM Townships ORDER BY Code_Order ASC");
                var result = await conn.QueryAsync<Townships>(query);
                return result;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }


            return Enumerable.Empty<Townships>(); ;
        }

        public async Task<IEnumerable<Townships>> GetMDTspAsync()
        {
            try
            {
                // Only the townships of the same fixed division used in GetAllTownshipAsync.
                string query = string.Format("SELECT * FROM Townships WHERE Division_ID='24C8A4F0-1780-4593-8BDF-8F3D966B0A42' ORDER BY Code_Order ASC");
                var result = await conn.QueryAsync<Townships>(query);
                return result;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }


            return Enumerable.Empty<Townships>(); ;
        }

        public async Task<IEnumerable<Townships>> GetTownshipAsyncByName(string name)
        {
            try
            {
                // Matching is case-insensitive because both sides are uppercased before the
                // substring test. A null name throws inside the query, which is caught and returns
                // an empty sequence.
                var townshipInfo = await conn.Table<Townships>().Where(v => v.Name.ToUpper().Contains(name.ToUpper())).OrderBy(t => t.Code_Order).ToListAsync();
                return townshipInfo;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }


            return Enumerable.Empty<Townships>(); ;
        }
    }
}
