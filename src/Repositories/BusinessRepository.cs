/*
 * Looks up business listings, single businesses and their categories, reading first from a local
 * database through the inherited conn and falling back to a remote JSON API. The API is used when
 * local rows are missing or a page comes up short, and only while the device reports a network
 * connection. Paging uses a fixed size of 20. Callers pass a zero-based page number, which becomes
 * a skip count. Each public method catches any exception, writes its message to the inherited
 * StatusMessage, and returns an empty or default result instead of throwing. The list-based API
 * helpers append downloaded items to a list the caller supplies, so local and remote rows end up
 * in one result.
 */
namespace SelneRix.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using SelneRix.Model;
    using System.Linq;
    using Newtonsoft.Json;
    using Xamarin.Forms;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using Plugin.Connectivity;

    public class BusinessRepository : BaseRepository
    {
        /// <summary>
        /// Filled by GetBusinessFromAPI. Empty category, township or name values are replaced by a
        /// single space so that no path segment is left empty.
        /// </summary>
        private const string Url = "http://api.bizlistings.example/api/keyID=YOUR_API_KEY/{0}/{1}/{2}/{3}/{4}/{5}"; //{0} = CategoryId , {1} = TownshipID, {2} =BusinessName, {3} = Is Ads, {4}= SkipCount , {5}=Takecount
        /// <summary>
        /// Query-string template filled by GetBusinessFromNewAPI. Unlike Url, a missing filter is
        /// sent here as an empty value, not as a space.
        /// </summary>
        private const string NewUrl = "http://api.bizlistings.example/api/search/?keyID=YOUR_API_KEY&bizname={0}&CatID={1}&TspID={2}&BrandName={3}&skipCount={4}&takeCount={5}";
        /// <summary>
        /// Used by GetBusinessAsyncByBussinessID when the business is not in the local database.
        /// </summary>
        private const string UrlBiz = "http://api.bizlistings.example/api/keyID=YOUR_API_KEY/{0}";//{0} is business id
        /// <summary>
        /// GetAllCategoriesByBussinessID passes "0" for the second segment and
        /// GetMainCategoryByBussinessID passes "1".
        /// </summary>
        private const string UrlBizCat = "http://api.bizlistings.example/api/keyID=YOUR_API_KEY/{0}/{1}";//{0} is business id and {1} =1 or 0
        /// <summary>
        /// Page size. A zero-based page number p becomes a skip of 20 * p, so page 2 skips 40
        /// items.
        /// </summary>
        private const int itemCountPerPage = 20;

        /// <summary>
        /// Reports the plugin's current connectivity flag. The methods below read the same flag
        /// directly rather than calling this one.
        /// </summary>
        public bool CheckConnection()
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each request builds a new client that asks for JSON responses.
        /// </summary>
        HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return httpClient;

        }

        /// <summary>
        /// Downloads one page from the search endpoint, deserializes it as BusinessApiDTO items and
        /// appends them to selectResult, then returns that same list. A category or township of "0"
        /// or empty means no filter. Name and brand are URL-escaped. If the request or
        /// deserialization throws, StatusMessage is set and an empty sequence is returned rather
        /// than the caller's list.
        /// </summary>
        public async Task<IEnumerable<BusinessApiDTO>> GetBusinessFromNewAPI(List<BusinessApiDTO> selectResult, string catID, string tspID, string bizName, string brandName, int skipCount, int takeCount)
        {
            try
            {
                // For example, catID "0", tspID "", bizName "Tea Shop", skip 40 and take 20
                // produce bizname=Tea%20Shop&CatID=&TspID=&BrandName=&skipCount=40&takeCount=20.
                var result = JsonConvert.DeserializeObject<IEnumerable<BusinessApiDTO>>(await CreateHttpClient().GetStringAsync(string.Format(NewUrl, string.IsNullOrEmpty(bizName) ? "" : Uri.EscapeDataString(bizName), string.IsNullOrEmpty(catID) ? "" : (catID == "0" ? "" : catID)
                         , string.IsNullOrEmpty(tspID) ? "" : (tspID == "0" ? "" : tspID), string.IsNullOrEmpty(brandName) ? "" : Uri.EscapeDataString(brandName), skipCount.ToString(), takeCount.ToString())));
                // When the download yields nothing, the caller's list is returned unchanged.
                if (result.ToList().Count > 0)
                {
                    foreach (var item in result)
                    {
                        selectResult.Add(item);
                    }
                }
                // The caller's own list comes back, so anything it already held stays ahead of the
                // downloaded items.
                return (selectResult);
            }
            catch (Exception ex)
            {

                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            // Reached only after an exception has been caught.
            return Enumerable.Empty<BusinessApiDTO>();

        }

        /// <summary>
        /// Online-only category search. It normalizes the category and name, then asks the search
        /// endpoint for page pageCount. Without a connection it returns an empty list and makes no
        /// request.
        /// </summary>
        public async Task<IEnumerable<BusinessApiDTO>> GetBusinessAsyncApiByCategory(string categoryID, int pageCount, string name)
        {
            try
            {
                // A null category becomes empty, which GetBusinessFromNewAPI then sends as no
                // category filter.
                categoryID = categoryID == null ? "" : categoryID.ToUpper();
                if (!string.IsNullOrEmpty(name))
                {
                    // Straight and curly apostrophes both become two straight apostrophes, so
                    // "Joe’s" becomes "Joe''s". That doubled form is what gets URL-escaped and
                    // sent.
                    if (name.Contains("'"))
                    {
                        name = name.Replace("'", "''");
                    }
                    if (name.Contains("’"))
                    {
                        name = name.Replace("’", "''");
                    }
                }
                List<BusinessApiDTO> selectResult = new List<BusinessApiDTO>();
                if (CrossConnectivity.Current.IsConnected)
                {
                    // Township and brand are left blank. For example, pageCount 3 requests skip 60
                    // and take 20.
                    return await GetBusinessFromNewAPI(selectResult, categoryID, "", name, "", itemCountPerPage * pageCount, itemCountPerPage);
                }
                return selectResult;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }


            return Enumerable.Empty<BusinessApiDTO>(); ;
        }

        /// <summary>
        /// Works like GetBusinessAsyncApiByCategory but also filters by township and brand. The
        /// township is uppercased like the category, and the brand is passed on as given.
        /// </summary>
        public async Task<IEnumerable<BusinessApiDTO>> GetBusinessAsyncApi(string name, string categoryID, string townshipID, string brandName, int pageCount)
        {
            try
            {
                categoryID = categoryID == null ? "" : categoryID.ToUpper();
                townshipID = townshipID == null ? "" : townshipID.ToUpper();
                if (!string.IsNullOrEmpty(name))
                {
                    if (name.Contains("'"))
                    {
                        name = name.Replace("'", "''");
                    }
                    if (name.Contains("’"))
                    {
                        name = name.Replace("’", "''");
                    }
                }
                List<BusinessApiDTO> selectResult = new List<BusinessApiDTO>();
                if (CrossConnectivity.Current.IsConnected)
                {
                    return await GetBusinessFromNewAPI(selectResult, categoryID, townshipID, name, brandName, itemCountPerPage * pageCount, itemCountPerPage);
                }
                return selectResult;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }


            return Enumerable.Empty<BusinessApiDTO>(); ;
        }

        /// <summary>
        /// Path-style API call used to top up short local pages. It appends to selectResult. Unlike
        /// GetBusinessFromNewAPI, it returns the caller's list even after a failure, so local rows
        /// gathered earlier are not lost.
        /// </summary>
        public async Task<IEnumerable<BusinessesDTO>> GetBusinessFromAPI(List<BusinessesDTO> selectResult, string catID, string tspID, string bizName, int inCludeAds, int skipCount, int takeCount)
        {
            try
            {
                // Callers in this class always pass 0 for inCludeAds, which is sent as its integer
                // text.
                var result = JsonConvert.DeserializeObject<IEnumerable<BusinessesDTO>>(await CreateHttpClient().GetStringAsync(string.Format(Url, string.IsNullOrEmpty(catID) ? " " : catID, string.IsNullOrEmpty(tspID) ? " " : tspID, string.IsNullOrEmpty(bizName) ? " " : Uri.EscapeDataString(bizName), inCludeAds.ToString(), skipCount.ToString(), takeCount.ToString())));
                if (result.ToList().Count > 0)
                {
                    foreach (var item in result)
                    {
                        selectResult.Add(item);
                    }
                }
                return (selectResult);
            }
            catch (Exception ex)
            {

                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            // Reached after an exception. The list holds whatever it had when the failure
            // occurred.
            return selectResult;

        }

        /// <summary>
        /// Lists one page of businesses in a single category from the local database, ordered by
        /// Points descending then Code_Order ascending. If that page holds fewer than 20 rows and
        /// the device is online, the rest is requested from the path-style API. The category is
        /// uppercased with no null check, so a null categoryID ends in the catch block and returns
        /// an empty sequence.
        /// </summary>
        public async Task<IEnumerable<BusinessesDTO>> GetBusinessAsyncByCategory(string categoryID, int pageCount)
        {
            try
            {
                // The query returns every matching row, and Skip/Take then cut out the requested
                // page in memory.
                var selectResult = (await conn.QueryAsync<BusinessesDTO>("SELECT B.Business_ID, B.Name, B.Address, B.Logo, B.Phones, B.Points, T.Name || ', ' || D.Name as Township  FROM Businesses B  INNER JOIN Townships T ON B.Township_ID = T.Township_ID  INNER JOIN Divisions D on T.Division_ID = D.Division_ID  INNER JOIN BusinessCategory BC ON B.Business_ID = BC.Business_ID AND BC.Category_ID = ? ORDER BY B.Points DESC , B.Code_Order ASC ", categoryID.ToUpper())).Skip(itemCountPerPage * pageCount).Take(itemCountPerPage).ToList();
                // A page shorter than the page size means the local data ran out within this page.
                if (selectResult.ToList().Count < itemCountPerPage)
                {
                    if (selectResult.ToList().Count == 0)
                    {
                        selectResult = new List<BusinessesDTO>();
                    }
                    // For example, 7 local rows give 13 items still to fetch.
                    var itemRemaining = itemCountPerPage - selectResult.ToList().Count();
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        // The API gets the same skip as the local query, not the count of rows
                        // already found. Page 1 with 7 local rows asks the API for skip 20, take
                        // 13.
                        return await GetBusinessFromAPI(selectResult, categoryID, "", "", 0, itemCountPerPage * pageCount, itemRemaining);
                    }
                }

                return selectResult;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }


            return Enumerable.Empty<BusinessesDTO>(); ;
        }

        /// <summary>
        /// Same paging and API top-up as the other overload, but the category and name filters are
        /// optional and built into the SQL. Category names are joined in, so a business that
        /// matches several categories can appear once per matching category.
        /// </summary>
        public async Task<IEnumerable<BusinessesDTO>> GetBusinessAsyncByCategory(string categoryID, int pageCount, string name)
        {
            try
            {
                categoryID = categoryID == null ? "" : categoryID.ToUpper();
                if (!string.IsNullOrEmpty(name))
                {
                    if (name.Contains("'"))
                    {
                        name = name.Replace("'", "''");
                    }
                    if (name.Contains("’"))
                    {
                        name = name.Replace("’", "''");
                    }
                }
                // WHERE 1=1 lets each optional filter be appended with a plain AND.
                string query = "SELECT B.Business_ID, B.Name, B.Address, B.Logo, B.Phones, B.Points, T.Name || ', ' || D.Name AS Township,  C.Name AS CatName, C.Name_Myanmar AS CatNameMyanmar, C.Name_Myanmar3 AS CatNameMyanmar3,B.Website,B.Emails,B.SocialProfile,B.GoogleMap  FROM Businesses B  INNER JOIN Townships T ON B.Township_ID = T.Township_ID  INNER JOIN Divisions D on T.Division_ID = D.Division_ID  INNER JOIN BusinessCategory BC ON B.Business_ID = BC.Business_ID  INNER JOIN Categories C ON C.Category_ID = BC.Category_ID  WHERE 1=1 ";
                var args = new List<object>();
                if (!string.IsNullOrEmpty(categoryID))
                {
                    // The category is matched as a substring, such as "%ABC%", so it can match
                    // more than one category ID.
                    query = query + " AND C.Category_ID LIKE ? ";
                    args.Add("%" + categoryID.ToUpper() + "%");
                }
                if (!string.IsNullOrEmpty(name))
                {
                    query = query + " AND (B.Name LIKE ? OR B.Name_Myanmar LIKE ?)";
                    // Because the value is a bound parameter, the doubled apostrophes are
                    // collapsed back. "Joe’s" becomes "Joe''s" and then the pattern "%Joe's%". The
                    // API call below still receives the doubled form.
                    var namePattern = "%" + name.Replace("''", "'") + "%";
                    args.Add(namePattern);
                    args.Add(namePattern);
                }
                query += " ORDER BY B.Points DESC, B.Code_Order ASC ";
                // Entries in args must stay in the same order as the ? placeholders appended
                // above.
                var selectResult = (await conn.QueryAsync<BusinessesDTO>(query, args.ToArray())).Skip(itemCountPerPage * pageCount).Take(itemCountPerPage).ToList();
                if (selectResult.ToList().Count < itemCountPerPage)
                {
                    if (selectResult.ToList().Count == 0)
                    {
                        selectResult = new List<BusinessesDTO>();
                    }
                    var itemRemaining = itemCountPerPage - selectResult.ToList().Count();
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        // The township is left empty, and the name goes to the API with doubled
                        // apostrophes.
                        return await GetBusinessFromAPI(selectResult, categoryID, "", name, 0, itemCountPerPage * pageCount, itemRemaining);
                    }
                }
                return selectResult;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }


            return Enumerable.Empty<BusinessesDTO>(); ;
        }

        /// <summary>
        /// Combines the optional category, name and township filters in one local query, with the
        /// same 20-item paging and API top-up. It also returns the two extra name columns.
        /// </summary>
        public async Task<IEnumerable<BusinessesDTO>> GetBusinessAsync(string categoryID, int pageCount, string name, string townshipID)
        {
            try
            {
                categoryID = categoryID == null ? "" : categoryID.ToUpper();
                townshipID = townshipID == null ? "" : townshipID.ToUpper();
                if (!string.IsNullOrEmpty(name))
                {
                    if (name.Contains("'"))
                    {
                        name = name.Replace("'", "''");
                    }
                    if (name.Contains("’"))
                    {
                        name = name.Replace("’", "''");
                    }
                }
                // DISTINCT drops only rows identical in every selected column. A business listed
                // under two categories still appears twice, because the category name columns
                // differ.
                string query = "SELECT DISTINCT B.Business_ID, B.Name, B.Name_Myanmar, B.Name_Myanmar3, B.Address, B.Logo, B.Phones, B.Points, T.Name || ', ' || D.Name as Township , C.Name AS CatName, C.Name_Myanmar AS CatNameMyanmar, C.Name_Myanmar3 AS CatNameMyanmar3, B.Website,B.Emails,B.SocialProfile,B.GoogleMap  FROM Businesses B  INNER JOIN Townships T ON B.Township_ID = T.Township_ID  INNER JOIN Divisions D on T.Division_ID = D.Division_ID  INNER JOIN BusinessCategory BC ON B.Business_ID = BC.Business_ID  INNER JOIN Categories C ON C.Category_ID = BC.Category_ID  WHERE 1=1 ";
                var args = new List<object>();
                if (!string.IsNullOrEmpty(categoryID))
                {
                    query = query + " AND C.Category_ID LIKE ? ";
                    args.Add("%" + categoryID.ToUpper() + "%");
                }
                if (!string.IsNullOrEmpty(name))
                {
                    query = query + " AND (B.Name LIKE ? OR B.Name_Myanmar LIKE ?)";
                    var namePattern = "%" + name.Replace("''", "'") + "%";
                    args.Add(namePattern);
                    args.Add(namePattern);
                }
                // The township is also matched as a substring of Township_ID.
                if (!String.IsNullOrEmpty(townshipID))
                {
                    query = query + " AND B.Township_ID LIKE ? ";
                    args.Add("%" + townshipID.ToUpper() + "%");
                }
                query += " ORDER BY B.Points DESC, B.Code_Order ASC ";
                var selectResult = (await conn.QueryAsync<BusinessesDTO>(query, args.ToArray())).Skip(itemCountPerPage * pageCount).Take(itemCountPerPage).ToList();
                if (selectResult.ToList().Count < itemCountPerPage)
                {
                    if (selectResult.ToList().Count == 0)
                    {
                        selectResult = new List<BusinessesDTO>();
                    }
                    var itemRemaining = itemCountPerPage - selectResult.ToList().Count();
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        // The API top-up receives the same category, township and name filters
                        // that were used locally.
                        return await GetBusinessFromAPI(selectResult, categoryID, townshipID, name, 0, itemCountPerPage * pageCount, itemRemaining);
                    }
                }
                return selectResult;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }


            return Enumerable.Empty<BusinessesDTO>(); ;
        }


        /// <summary>
        /// Returns the local row for the ID, or the first item from the API when there is no local
        /// row and the device is online. If the device is offline or an exception occurs, the
        /// freshly constructed empty Businesses is returned. If the API returns an empty array,
        /// FirstOrDefault yields null.
        /// </summary>
        public async Task<Businesses> GetBusinessAsyncByBussinessID(int bussinessID)
        {
            Businesses busInfo = new Businesses();
            try
            {
                // The ID is an int, so only its digits are placed into the query text.
                string query = "SELECT B.Business_ID, B.Name,B.Name_Myanmar,B.Name_Myanmar3, B.Phones, B.Emails, B.Address,B.Township_ID,T.Name AS Township,  B.Points, B.BusinessProfile,B.Website,B.Logo,B.SocialProfile,B.ProductService,B.Specialization,B.GoogleMap,B.WorkingHour,B.VideoLink,B.Photos  FROM Businesses B  INNER JOIN Townships T ON B.Township_ID = T.Township_ID  WHERE B.Business_ID= " + bussinessID.ToString() + "";
                var selectResult = await conn.QueryAsync<Businesses>(query);
                if (selectResult.Count == 0)
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        var apiResult = JsonConvert.DeserializeObject<IEnumerable<Businesses>>(await CreateHttpClient().GetStringAsync(string.Format(UrlBiz, bussinessID)));
                        busInfo = apiResult.FirstOrDefault();
                    }
                }
                else
                {
                    busInfo = selectResult.First();
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }
            return busInfo;
        }

        /// <summary>
        /// Uses the same local-then-API pattern to list every category of a business. The API is
        /// called with flag "0". Offline or after a failure, the result is an empty list.
        /// </summary>
        public async Task<List<Categories>> GetAllCategoriesByBussinessID(int bussinessID)
        {
            List<Categories> catList = new List<Categories>();
            try
            {
                string query = "SELECT C.*FROM BusinessCategory BC INNER JOIN Categories C ON BC.Category_ID = C.Category_ID  WHERE BC.Business_ID = " + bussinessID.ToString() + "";
                var selectResult = await conn.QueryAsync<Categories>(query);
                if (selectResult.ToList().Count == 0)
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        var apiResult = JsonConvert.DeserializeObject<IEnumerable<Categories>>(await CreateHttpClient().GetStringAsync(string.Format(UrlBizCat, bussinessID, "0")));
                        catList = apiResult.ToList();
                    }
                }
                else
                {
                    catList = selectResult.ToList();
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }
            return catList;
        }

        /// <summary>
        /// Picks the category marked Main=1 locally, or asks the API with flag "1" when there is
        /// none. Offline or after a failure, a new empty Categories is returned. An empty API
        /// answer yields null.
        /// </summary>
        public async Task<Categories> GetMainCategoryByBussinessID(int bussinessID)
        {
            Categories catInfo = new Categories();
            try
            {
                string query = "SELECT C.*FROM BusinessCategory BC INNER JOIN Categories C ON BC.Category_ID = C.Category_ID  WHERE BC.Main=1 AND BC.Business_ID = " + bussinessID.ToString() + "";
                var selectResult = await conn.QueryAsync<Categories>(query);
                if (selectResult.ToList().Count == 0)
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        var apiResult = JsonConvert.DeserializeObject<IEnumerable<Categories>>(await CreateHttpClient().GetStringAsync(string.Format(UrlBizCat, bussinessID, "1")));
                        catInfo = apiResult.FirstOrDefault();
                    }
                }
                else
                {
                    catInfo = selectResult.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }
            return catInfo;
        }
    }
}
