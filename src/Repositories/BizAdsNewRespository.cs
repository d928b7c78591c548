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
        const string UrlAdsCatCount = "http://api.bizlistings.example/api/KeyID=YOUR_API_KEY/cats-count/{0}/{1}/";
        const string UrlAdsBizCat = "http://api.bizlistings.example/api/KeyID=YOUR_API_KEY/cats/{0}/{1}/{2}/{3}";


        const string UrlAdsCount = "http://api.bizlistings.example//api/KeyID=YOUR_API_KEY/modifiedcount/{0}/{1}/";
        const string UrlAdsBiz = "http://api.bizlistings.example/api/KeyID=YOUR_API_KEY/modifieddate/{0}/{1}/{2}/{3}";

        string curFromDate;
        string curToDate;
        int totalCount;
        int curCount;
        const int adsCount = 500;
        const int bizCatCount = 1000;

        DateTime fdt = DateTime.Now;
        DateTime tdt = DateTime.Now;

        public string StatusMessage { get; set; }
        HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return httpClient;
        }

        public async Task<int> UpdateBusinessByAPI()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    var count = await conn.Table<Businesses>().CountAsync();
                    var bizCatCount = await conn.Table<BusinessCategory>().CountAsync();
                    var r = await PostGetLastUpdatedBiz();
                    #region BizCategory
                    var lud = await conn.Table<BackgroundSync>().Where(l => l.UpdatedType == 1).FirstOrDefaultAsync();
                    var count1 = await conn.Table<Businesses>().CountAsync();
                    var bizCatCount1 = await conn.Table<BusinessCategory>().CountAsync();
                    var rBizCat = await PostGetLastUpdatedBizCat();
                    var lud1 = await conn.Table<BackgroundSync>().Where(l => l.UpdatedType == 2).FirstOrDefaultAsync();
                    var count2 = await conn.Table<Businesses>().CountAsync();
                    var bizCatCount2 = await conn.Table<BusinessCategory>().CountAsync();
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
                var lud = await conn.Table<BackgroundSync>().Where(l => l.UpdatedType == 1).FirstOrDefaultAsync();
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
                            totalCount = await GetAdsCountByDate();
                            if (totalCount > 0)
                            {
                                while (curCount < totalCount)
                                {

                                    await GetAdsBusinessFromAPI(curFromDate, curToDate, curCount, adsCount);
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

        public async Task<int> GetAdsCountByDate()
        {
            try
            {
                var json = await CreateHttpClient().GetStringAsync(String.Format(UrlAdsCount, curFromDate, curToDate));
                var t = JsonConvert.DeserializeObject<IEnumerable<BizCount>>(json);
                foreach (var item in t)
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

        public async Task<int> GetAdsBusinessFromAPI(string strFromDate, string strToDate, int skipCount, int takeCount)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    var json = await CreateHttpClient().GetStringAsync(String.Format(UrlAdsBiz, strFromDate, strToDate, skipCount, takeCount));
                    var item = new Businesses();
                    var t = JsonConvert.DeserializeObject<IEnumerable<AdsBiz>>(json);
                    var items = new List<Businesses>();
                    foreach (var strBiz in t)
                    {

                        var strArrPhoto = Regex.Split(strBiz.PackageInfo?.ToString() ?? "", "}, ");
                        item = new Businesses();
                        item.Business_ID = strBiz.Advertisement_ID;
                        item.Name = strBiz.Name == null ? "" : strBiz.Name;
                        item.Name_Myanmar = strBiz.Name_Myanmar == null ? "" : strBiz.Name_Myanmar;
                        item.Name_Myanmar3 = strBiz.Name_Myanmar3 == null ? "" : strBiz.Name_Myanmar3;
                        item.Address = strBiz.Address == null ? "" : strBiz.Address;
                        item.Township_ID = strBiz.Township_ID == null ? "" : strBiz.Township_ID;
                        item.Township = strBiz.Township == null ? "" : strBiz.Township;
                        item.Points = strBiz.Point >= 0 ? strBiz.Point : 0;
                        item.Website = strBiz.Website == null ? "" : strBiz.Website;
                        item.Logo = strBiz.Logo == null ? "" : strBiz.Logo;
                        item.Phones = strBiz.Phones == null ? "" : strBiz.Phones;
                        item.Emails = strBiz.Emails == null ? "" : strBiz.Emails;
                        item.Photos = "";
                        item.Specialization = "";
                        item.WorkingHour = "";
                        item.SocialProfile = "";
                        item.GoogleMap = "";
                        item.VideoLink = "";
                        item.ProductService = "";
                        item.BusinessProfile = "";
                        if (strArrPhoto.Length > 1)
                        {
                            for (int i = 0; i < strArrPhoto.Length; i++)
                            {
                                string strPhoto;
                                if (i == 0)
                                {
                                    strPhoto = strArrPhoto[i] + "";
                                    strPhoto = strPhoto.Substring(1, (strPhoto.Length - 1)) + "}";
                                }
                                else if ((i + 1) == strArrPhoto.Length)
                                {
                                    strPhoto = strArrPhoto[i] + "";
                                    strPhoto = strPhoto.Substring(0, (strPhoto.LastIndexOf("]")));
                                }
                                else
                                {
                                    strPhoto = strArrPhoto[i] + "}";
                                }

                                if (strPhoto.Contains("A002"))
                                {
                                    item.Photos = strPhoto;
                                }
                                else if (strPhoto.Contains("A003"))
                                {
                                    item.Specialization = strPhoto;
                                }
                                else if (strPhoto.Contains("A005"))
                                {
                                    item.WorkingHour = strPhoto;
                                }
                                else if (strPhoto.Contains("A008") && strPhoto.Contains("www"))
                                {
                                    item.Website = strPhoto;
                                }
                                else if (strPhoto.Contains("A009"))
                                {
                                    item.SocialProfile = strPhoto;
                                }
                                else if (strPhoto.Contains("A010"))
                                {
                                    item.GoogleMap = strPhoto;
                                }
                                else if (strPhoto.Contains("A011"))
                                {
                                    item.VideoLink = strPhoto;
                                }
                                else if (strPhoto.Contains("A013"))
                                {
                                    item.ProductService = strPhoto;
                                }
                                else if (strPhoto.Contains("A014"))
                                {
                                    item.BusinessProfile = strPhoto;
                                }
                            }
                        }
                        items.Add(item);
                    }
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

        public async Task<int> SaveItemAsync(Businesses item)
        {
            try
            {
                var obizResult = new Businesses();
                obizResult = await conn.Table<Businesses>().Where(b => b.Business_ID == item.Business_ID).FirstOrDefaultAsync();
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

        public async Task<int> GetAdsBizCatCountByDate()
        {
            try
            {
                var json = await CreateHttpClient().GetStringAsync(String.Format(UrlAdsCatCount, curFromDate, curToDate));
                var t = JsonConvert.DeserializeObject<IEnumerable<BizCount>>(json);
                foreach (var item in t)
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

        public async Task<int> GetAdsBizCatFromAPI(string strFromDate, string strToDate, int skipCount, int takeCount)
        {
            try
            {

                var json = await CreateHttpClient().GetStringAsync(String.Format(UrlAdsBizCat, strFromDate, strToDate, skipCount, takeCount));
                var item = new BusinessCategory();
                var t = JsonConvert.DeserializeObject<IEnumerable<BusinessCategory>>(json);
                var items = new List<BusinessCategory>();
                foreach (var strBiz in t)
                {
                    item = new BusinessCategory();
                    item.BizCat_ID = strBiz.BizCat_ID;
                    item.Business_ID = strBiz.Business_ID;
                    item.Category_ID = strBiz.Category_ID;
                    item.Main = strBiz.Main;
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

        public async Task<int> SaveBizCatAsync(BusinessCategory item)
        {
            try
            {
                var obizResult = new BusinessCategory();
                obizResult = await conn.Table<BusinessCategory>().Where(b => b.BizCat_ID == item.BizCat_ID).FirstOrDefaultAsync();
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
