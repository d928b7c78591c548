/*
 * Pulls changed business listings and their category links from a remote JSON API into local
 * tables, one date window at a time. UpdateBusinessByAPI runs the business pass and then the
 * category pass. Each pass reads its saved BackgroundSync row and walks forward in windows until
 * one starts after today; for each window it asks a count endpoint how many records it holds and
 * fetches them in pages of 500. Each page is upserted row by row, and the sync row is saved after
 * each page so progress survives an interrupted run. The window bounds, counters and current date
 * strings are instance fields shared by both passes and by the count methods, so the passes must
 * run one after the other and never at the same time.
 */
using SelneRix.Model;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelneRix.Repositories
{
    public class BizAdsNewRespository : BaseRepository
    {
        /// <summary>
        /// Category endpoints: the count template takes the window's from and to dates as {0} and
        /// {1}; the paged template also takes a skip count {2} and a take count {3}.
        /// </summary>
        const string UrlAdsCatCount = "http://api.bizlistings.example/api/KeyID=YOUR_API_KEY/cats-count/{0}/{1}/";
        const string UrlAdsBizCat = "http://api.bizlistings.example/api/KeyID=YOUR_API_KEY/cats/{0}/{1}/{2}/{3}";


        /// <summary>
        /// Business endpoints follow the same placeholder layout as the category ones above.
        /// </summary>
        const string UrlAdsCount = "http://api.bizlistings.example//api/KeyID=YOUR_API_KEY/modifiedcount/{0}/{1}/";
        const string UrlAdsBiz = "http://api.bizlistings.example/api/KeyID=YOUR_API_KEY/modifieddate/{0}/{1}/{2}/{3}";

        /// <summary>
        /// Current window as yyyy-MM-dd strings. GetAdsCountByDate and GetAdsBizCatCountByDate read
        /// these fields instead of taking parameters, so the fields must be set before those
        /// methods are called.
        /// </summary>
        string curFromDate;
        string curToDate;
        /// <summary>
        /// Paging counters for the current window, reset to zero at the start of each window.
        /// </summary>
        int totalCount;
        int curCount;
        /// <summary>
        /// Page size passed as the take count for both business and category pages.
        /// </summary>
        const int adsCount = 500;
        const int bizCatCount = 1000;

        /// <summary>
        /// Window bounds; each pass overwrites them from its own BackgroundSync row before looping.
        /// </summary>
        DateTime fdt = DateTime.Now;
        DateTime tdt = DateTime.Now;

        /// <summary>
        /// Holds the message of the last caught exception; it is only assigned in catch blocks, so
        /// a later success does not clear it.
        /// </summary>
        public string StatusMessage { get; set; }
        /// <summary>
        /// Builds a new client for each request, asking for JSON responses.
        /// </summary>
        HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return httpClient;
        }

        /// <summary>
        /// Runs the business pass and then the category pass, and returns the category pass result:
        /// 1 when it reached today, 0 otherwise. The business pass result is not checked, so
        /// categories still sync after a failed business pass. Returns 0 at once when there is no
        /// network.
        /// </summary>
        public async Task<int> UpdateBusinessByAPI()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    await PostGetLastUpdatedBiz();
                    #region BizCategory
                    var rBizCat = await PostGetLastUpdatedBizCat();
                    #endregion
                    return rBizCat;

                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }
            return 0;
        }

        private async Task<int> PostGetLastUpdatedBiz()
        {
            try
            {
                // UpdatedType 1 marks the business checkpoint row; with no such row the method
                // does nothing and returns 0.
                var lud = await conn.Table<BackgroundSync>().Where(l => l.UpdatedType == 1).FirstOrDefaultAsync();
                if (lud != null)
                {
                    // Stored dates are year-month-day strings split on '-'. A malformed part makes
                    // Int32.Parse throw, and the catch below turns that into a 0 result.
                    var strf = lud.FromDate.Split('-');
                    fdt = new DateTime(Int32.Parse(strf[0]), Int32.Parse(strf[1]), Int32.Parse(strf[2]));
                    var strt = lud.ToDate.Split('-');
                    tdt = new DateTime(Int32.Parse(strt[0]), Int32.Parse(strt[1]), Int32.Parse(strt[2]));

                    // Each window after the first starts the day after the previous one ends and
                    // spans fdt to fdt plus 10 days. The loop stops once a window would start
                    // after today, so the last window may end in the future.
                    while (fdt.Date <= DateTime.Now.Date)
                    {
                        totalCount = 0;
                        curCount = 0;
                        curFromDate = fdt.Year.ToString() + "-" + fdt.Month.ToString("00") + "-" + fdt.Day.ToString("00");
                        curToDate = tdt.Year.ToString() + "-" + tdt.Month.ToString("00") + "-" + tdt.Day.ToString("00");
                        // The checkpoint records the window being worked on, so a later run
                        // restarts from this window's first page.
                        lud.FromDate = curFromDate;
                        lud.ToDate = curToDate;

                        // Connection is checked once per window; losing it returns 0 and leaves
                        // the checkpoint at the last saved page.
                        if (CrossConnectivity.Current.IsConnected)
                        {
                            totalCount = await GetAdsCountByDate();
                            if (totalCount > 0)
                            {
                                // Pages advance by adsCount. Example: totalCount 1200 fetches
                                // skips 0, 500 and 1000 and saves UpdatedCount 500, 1000 and 1500;
                                // the loop ends once 1500 is not below 1200.
                                while (curCount < totalCount)
                                {

                                    await GetAdsBusinessFromAPI(curFromDate, curToDate, curCount, adsCount);
                                    lud.TotalCount = totalCount;
                                    lud.UpdatedCount = (curCount + adsCount);
                                    // Saved after every page so the stored progress matches what
                                    // has been written.
                                    await SaveLastUpdatedDate(lud);
                                    curCount = lud.UpdatedCount;
                                }
                            }
                            else
                            {
                                // Empty windows are still saved so the checkpoint moves past them.
                                lud.TotalCount = 0;
                                lud.UpdatedCount = 0;
                                await SaveLastUpdatedDate(lud);
                            }
                        }
                        else
                        {
                            return 0;
                        }
                        fdt = tdt.AddDays(1);
                        tdt = fdt.AddDays(10);
                    }
                    // Reached only when every window up to today was processed.
                    return 1;
                }
            }
            catch (Exception ex)
            {
                // Exceptions rethrown by the fetch helpers end up here; the pass stops and returns
                // 0, keeping whatever checkpoint was saved last.
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Reads curFromDate and curToDate, so it must be called after the window loop sets them.
        /// Returns TotalCount of the first array element, or 0 for an empty array; errors are
        /// recorded and rethrown to the caller's loop.
        /// </summary>
        public async Task<int> GetAdsCountByDate()
        {
            try
            {
                var json = await CreateHttpClient().GetStringAsync(String.Format(UrlAdsCount, curFromDate, curToDate));
                var counts = JsonConvert.DeserializeObject<IEnumerable<BizCount>>(json);
                foreach (var item in counts)
                {
                    return item.TotalCount;
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
                throw;
            }
            return 0;
        }

        /// <summary>
        /// Fetches one page of changed businesses, maps each to a Businesses row and upserts it.
        /// Returns the last SaveItemAsync result, or 0 when offline or when the page is empty;
        /// errors are recorded and rethrown.
        /// </summary>
        public async Task<int> GetAdsBusinessFromAPI(string strFromDate, string strToDate, int skipCount, int takeCount)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    var json = await CreateHttpClient().GetStringAsync(String.Format(UrlAdsBiz, strFromDate, strToDate, skipCount, takeCount));
                    var adsList = JsonConvert.DeserializeObject<IEnumerable<AdsBiz>>(json);
                    var items = new List<Businesses>();
                    foreach (var adsBiz in adsList)
                    {

                        // PackageInfo holds several brace-delimited entries joined by "}, ".
                        // Example: "[{a}, {b}, {c}]" splits into "[{a", "{b" and "{c}]", which the
                        // loop below rebuilds as "{a}", "{b}" and "{c}". A null value is treated
                        // as an empty string.
                        var strArrPackage = Regex.Split(adsBiz.PackageInfo ?? "", "}, ");
                        var item = new Businesses();
                        item.Business_ID = adsBiz.Advertisement_ID;
                        // Null strings are stored as empty strings, and negative points as 0.
                        item.Name = adsBiz.Name == null ? "" : adsBiz.Name;
                        item.Name_Myanmar = adsBiz.Name_Myanmar == null ? "" : adsBiz.Name_Myanmar;
                        item.Name_Myanmar3 = adsBiz.Name_Myanmar3 == null ? "" : adsBiz.Name_Myanmar3;
                        item.Address = adsBiz.Address == null ? "" : adsBiz.Address;
                        item.Township_ID = adsBiz.Township_ID == null ? "" : adsBiz.Township_ID;
                        item.Township = adsBiz.Township == null ? "" : adsBiz.Township;
                        item.Points = adsBiz.Point >= 0 ? adsBiz.Point : 0;
                        item.Website = adsBiz.Website == null ? "" : adsBiz.Website;
                        item.Logo = adsBiz.Logo == null ? "" : adsBiz.Logo;
                        item.Phones = adsBiz.Phones == null ? "" : adsBiz.Phones;
                        item.Emails = adsBiz.Emails == null ? "" : adsBiz.Emails;
                        // Package-derived fields default to empty and are filled only by matching
                        // entries below.
                        item.Photos = "";
                        item.Specialization = "";
                        item.WorkingHour = "";
                        item.SocialProfile = "";
                        item.GoogleMap = "";
                        item.VideoLink = "";
                        item.ProductService = "";
                        item.BusinessProfile = "";
                        // A single entry, with no separator found, is not split out, so those
                        // fields stay empty.
                        if (strArrPackage.Length > 1)
                        {
                            for (int i = 0; i < strArrPackage.Length; i++)
                            {
                                string strPackage;
                                if (i == 0)
                                {
                                    // First chunk: drop its leading character and restore the
                                    // closing brace that the split removed.
                                    strPackage = strArrPackage[i] + "";
                                    strPackage = strPackage.Substring(1, (strPackage.Length - 1)) + "}";
                                }
                                else if ((i + 1) == strArrPackage.Length)
                                {
                                    // Last chunk: keep everything before its final "]", which
                                    // already includes its own closing brace.
                                    strPackage = strArrPackage[i] + "";
                                    strPackage = strPackage.Substring(0, (strPackage.LastIndexOf("]")));
                                }
                                else
                                {
                                    // Middle chunks only need their closing brace restored.
                                    strPackage = strArrPackage[i] + "}";
                                }

                                // Each rebuilt entry goes to the first field whose code it
                                // contains, and a later entry with the same code overwrites an
                                // earlier one. The website is replaced only when the entry also
                                // contains "www". Entries matching no code are ignored.
                                if (strPackage.Contains("A002"))
                                {
                                    item.Photos = strPackage;
                                }
                                else if (strPackage.Contains("A003"))
                                {
                                    item.Specialization = strPackage;
                                }
                                else if (strPackage.Contains("A005"))
                                {
                                    item.WorkingHour = strPackage;
                                }
                                else if (strPackage.Contains("A008") && strPackage.Contains("www"))
                                {
                                    item.Website = strPackage;
                                }
                                else if (strPackage.Contains("A009"))
                                {
                                    item.SocialProfile = strPackage;
                                }
                                else if (strPackage.Contains("A010"))
                                {
                                    item.GoogleMap = strPackage;
                                }
                                else if (strPackage.Contains("A011"))
                                {
                                    item.VideoLink = strPackage;
                                }
                                else if (strPackage.Contains("A013"))
                                {
                                    item.ProductService = strPackage;
                                }
                                else if (strPackage.Contains("A014"))
                                {
                                    item.BusinessProfile = strPackage;
                                }
                            }
                        }
                        items.Add(item);
                    }
                    // Rows are saved one at a time; biz ends up holding the last row's result.
                    int biz = 0;
                    if (items.Count > 0)
                    {
                        foreach (var objItem in items)
                        {
                            biz = await SaveItemAsync(objItem);
                        }
                        return biz;
                    }
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
                throw;
            }
            return 0;
        }

        /// <summary>
        /// Upserts by Business_ID: it updates the existing row when one matches and otherwise
        /// inserts. Returns the row count from the connection call; a failure is recorded in
        /// StatusMessage and returns 0 without stopping the page.
        /// </summary>
        public async Task<int> SaveItemAsync(Businesses item)
        {
            try
            {
                var obizResult = await conn.Table<Businesses>().Where(b => b.Business_ID == item.Business_ID).FirstOrDefaultAsync();
                if (obizResult != null)
                {
                    if (obizResult.Business_ID == item.Business_ID)
                    {
                        return await conn.UpdateAsync(item);
                    }
                    else
                    {
                        return await conn.InsertAsync(item);
                    }
                }
                else
                {
                    return await conn.InsertAsync(item);
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Category pass: the same window and paging walk as PostGetLastUpdatedBiz, driven by the
        /// BackgroundSync row with UpdatedType 2 and using the category endpoints.
        /// </summary>
        private async Task<int> PostGetLastUpdatedBizCat()
        {
            try
            {
                var lud = await conn.Table<BackgroundSync>().Where(l => l.UpdatedType == 2).FirstOrDefaultAsync();
                if (lud != null)
                {
                    var strf = lud.FromDate.Split('-');
                    fdt = new DateTime(Int32.Parse(strf[0]), Int32.Parse(strf[1]), Int32.Parse(strf[2]));
                    var strt = lud.ToDate.Split('-');
                    tdt = new DateTime(Int32.Parse(strt[0]), Int32.Parse(strt[1]), Int32.Parse(strt[2]));

                    while (fdt.Date <= DateTime.Now.Date)
                    {
                        totalCount = 0;
                        curCount = 0;
                        curFromDate = fdt.Year.ToString() + "-" + fdt.Month.ToString("00") + "-" + fdt.Day.ToString("00");
                        curToDate = tdt.Year.ToString() + "-" + tdt.Month.ToString("00") + "-" + tdt.Day.ToString("00");
                        lud.FromDate = curFromDate;
                        lud.ToDate = curToDate;

                        if (CrossConnectivity.Current.IsConnected)
                        {
                            totalCount = await GetAdsBizCatCountByDate();
                            if (totalCount > 0)
                            {
                                while (curCount < totalCount)
                                {
                                    await GetAdsBizCatFromAPI(curFromDate, curToDate, curCount, adsCount);
                                    lud.TotalCount = totalCount;
                                    lud.UpdatedCount = (curCount + adsCount);
                                    await SaveLastUpdatedDate(lud);
                                    curCount = lud.UpdatedCount;
                                }
                            }
                            else
                            {
                                lud.TotalCount = 0;
                                lud.UpdatedCount = 0;
                                await SaveLastUpdatedDate(lud);
                            }
                        }
                        else
                        {
                            return 0;
                        }
                        fdt = tdt.AddDays(1);
                        tdt = fdt.AddDays(10);
                    }
                    return 1;
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Same contract as GetAdsCountByDate, but against the category count endpoint; it also
        /// relies on curFromDate and curToDate being set.
        /// </summary>
        public async Task<int> GetAdsBizCatCountByDate()
        {
            try
            {
                var json = await CreateHttpClient().GetStringAsync(String.Format(UrlAdsCatCount, curFromDate, curToDate));
                var counts = JsonConvert.DeserializeObject<IEnumerable<BizCount>>(json);
                foreach (var item in counts)
                {
                    return item.TotalCount;
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
                throw;
            }
            return 0;
        }

        /// <summary>
        /// Fetches one page of business-category links and upserts each one. Returns 0 whether or
        /// not rows were saved; errors are recorded and rethrown to the category loop.
        /// </summary>
        public async Task<int> GetAdsBizCatFromAPI(string strFromDate, string strToDate, int skipCount, int takeCount)
        {
            try
            {

                var json = await CreateHttpClient().GetStringAsync(String.Format(UrlAdsBizCat, strFromDate, strToDate, skipCount, takeCount));
                var bizCats = JsonConvert.DeserializeObject<IEnumerable<BusinessCategory>>(json);
                var items = new List<BusinessCategory>();
                foreach (var bizCat in bizCats)
                {
                    // Only these four fields are copied into a fresh object before saving.
                    var item = new BusinessCategory();
                    item.BizCat_ID = bizCat.BizCat_ID;
                    item.Business_ID = bizCat.Business_ID;
                    item.Category_ID = bizCat.Category_ID;
                    item.Main = bizCat.Main;
                    items.Add(item);
                }

                if (items.Count > 0)
                {
                    foreach (var objItem in items)
                    {
                        await SaveBizCatAsync(objItem);
                    }
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
                throw;
            }
            return 0;
        }

        /// <summary>
        /// Upserts by BizCat_ID in the same pattern as SaveItemAsync; a failure returns 0 without
        /// stopping the page.
        /// </summary>
        public async Task<int> SaveBizCatAsync(BusinessCategory item)
        {
            try
            {
                var obizResult = await conn.Table<BusinessCategory>().Where(b => b.BizCat_ID == item.BizCat_ID).FirstOrDefaultAsync();
                if (obizResult != null)
                {
                    if (obizResult.BizCat_ID == item.BizCat_ID)
                    {
                        return await conn.UpdateAsync(item);
                    }
                    else
                    {
                        return await conn.InsertAsync(item);
                    }
                }
                else
                {
                    return await conn.InsertAsync(item);
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }
            return 0;
        }


        /// <summary>
        /// Writes the checkpoint row back with an update only, which works because the row was read
        /// from the table. Failures are recorded and return 0 without stopping the loop.
        /// </summary>
        public async Task<int> SaveLastUpdatedDate(BackgroundSync item)
        {
            try
            {
                return await conn.UpdateAsync(item);
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }
            return 0;
        }
    }
}
