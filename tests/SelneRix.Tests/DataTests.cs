/*
 * Checks the work the app does at startup and in its repositories. It covers the version prompt
 * and the background sync of businesses and category links into the local SQLite file under
 * DataHome. It also checks that sync windows whose requests failed are retried on later starts,
 * with Unreachable choosing which requests fail. The repository tests show lookups answered from
 * that database and topped up from the API, and a search reached two ways that must agree.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Newtonsoft.Json;
using SelneRix.Model;
using SelneRix.Repositories;
using SQLite;
using Xunit;

namespace SelneRix.Tests
{
    public class DataTests : AppTest
    {
        /// <summary>
        /// Kept in upper case; the lookup by name passes it lower-cased to show the match ignores
        /// case.
        /// </summary>
        const string Fashion = "C1EA4F1B-3FE8-43F2-B697-DC17582399D3";

        [Fact]
        public void NewerVersionAsksToUpdateAndUpdateOpensTheStorePage()
        {
            // Start returns the first screen, and a higher version in the data brings up the
            // update prompt at once.
            Assert.Contains("ALERT: New Version Available ! | Update your current version ? | Update / Cancel", Start(data => data["Version"] = "2.0.0.0"));
            Do("answer Cancel");
            // Cancel opens nothing, so no event is recorded at all.
            Assert.Empty(Xamarin.Forms.Platform.Current.Events);

            // A second start with the same newer version, this time answered Update, opens the
            // store page.
            Start(data => data["Version"] = "2.0.0.0");
            Do("answer Update");
            Assert.Equal("OPEN: http://www.bizfinder.example/en/mobile-app.html", LastEvent);
        }

        [Fact]
        public void SyncBringsChangedBusinessesWindowByWindowAndUpdatesOnTheNextStart()
        {
            Start();
            using (var db = new SQLiteConnection(Path.Combine(DataHome, "SelneRix", App.DBName)))
            {
                // After the first sync there are 12 businesses and 36 business-category links,
                // with link 10010 marked as the main one.
                Assert.Equal(12, db.Table<Businesses>().Count());
                Assert.Equal(36, db.Table<BusinessCategory>().Count());
                Assert.Equal(1, db.Table<BusinessCategory>().Single(c => c.BizCat_ID == 10010).Main);

                var rich = db.Table<Businesses>().Single(b => b.Business_ID == 1001);
                // Nested sections are stored as serialized JSON text in their own columns, so each
                // assertion only looks for that section's code or a file name as a substring.
                Assert.Contains("A002", rich.Photos);
                Assert.Contains("1001_1.jpg", rich.Photos);
                Assert.Contains("A003", rich.Specialization);
                Assert.Contains("A005", rich.WorkingHour);
                Assert.Contains("A008", rich.Website);
                Assert.Contains("A009", rich.SocialProfile);
                Assert.Contains("A010", rich.GoogleMap);
                Assert.Contains("A011", rich.VideoLink);
                Assert.Contains("A013", rich.ProductService);
                // The profile is a single JSON object, not an array like the other sections.
                Assert.StartsWith("{\"Code\":\"A014\"", rich.BusinessProfile);
                Assert.EndsWith("}", rich.BusinessProfile);

                // Every sync window covers today and runs 10 days from FromDate to ToDate. It
                // starts a multiple of 11 days after a fixed anchor, so windows tile without
                // overlap: anchor+22 to anchor+32, then anchor+33.
                foreach (var sync in db.Table<BackgroundSync>())
                {
                    var from = DateTime.Parse(sync.FromDate);
                    Assert.InRange(DateTime.Today, from, DateTime.Parse(sync.ToDate));
                    Assert.Equal(10, (DateTime.Parse(sync.ToDate) - from).Days);
                    Assert.Equal(0, (from - new DateTime(2026, 11, 1)).Days % 11);
                }
            }

            // Starting again on the same database leaves the counts unchanged, so a re-sync does
            // not duplicate rows.
            Start();
            using (var db = new SQLiteConnection(Path.Combine(DataHome, "SelneRix", App.DBName)))
            {
                Assert.Equal(12, db.Table<Businesses>().Count());
                Assert.Equal(36, db.Table<BusinessCategory>().Count());
            }
        }

        [Fact]
        public void FailedRequestsLeaveTheirWindowForTheNextStart()
        {
            // Changes from a window before today's, one of them an ad with no package.
            Action<JsonObject> earlier = data =>
            {
                // Only businesses that already carry ModifiedDaysAgo are moved; the next line adds
                // the field to the second business as well.
                foreach (var b in data["Businesses"].AsArray().Where(b => b["ModifiedDaysAgo"] != null)) b["ModifiedDaysAgo"] = 20;
                data["Businesses"][1]["ModifiedDaysAgo"] = 20;
            };
            // First start: the count requests fail, so the earlier window stays pending.
            Unreachable = uri => uri.AbsolutePath.Contains("count");
            Start(earlier);
            // Second start: the count requests succeed, but the modified-date and category
            // requests fail, so the window still stays pending.
            Unreachable = uri => uri.AbsolutePath.Contains("/modifieddate/") || uri.AbsolutePath.Contains("/cats/");
            Start(earlier);
            // Third start, with nothing blocked: the pending window is fetched, and one more
            // business and one more category link than a normal first sync arrive.
            Unreachable = uri => false;
            Start(earlier);
            using (var db = new SQLiteConnection(Path.Combine(DataHome, "SelneRix", App.DBName)))
            {
                Assert.Equal(13, db.Table<Businesses>().Count());
                Assert.Equal(37, db.Table<BusinessCategory>().Count());
            }
        }

        [Fact]
        public void LocalLookupsAnswerFromTheSyncedDatabaseAndTopUpFromTheApi()
        {
            Start();
            var businesses = new BusinessRepository();
            // Page 0 holds 20 rows: the eight local fashion businesses come first, in any order,
            // and the API fills the rest. The list Township joins the town and the region.
            var byCategory = Wait(businesses.GetBusinessAsyncByCategory(Fashion, 0)).ToList();
            Assert.Equal(20, byCategory.Count);
            Assert.Equal(new[] { 1001, 1005, 1009, 1013, 1017, 1021, 1025, 1041 }.OrderBy(i => i), byCategory.Take(8).Select(b => b.Business_ID).OrderBy(i => i));
            Assert.Equal("Chanayethazan, Mandalay", byCategory.First(b => b.Business_ID == 1001).Township);

            // A name filter narrows the category list; the lower-case id still matches.
            var byName = Wait(businesses.GetBusinessAsyncByCategory(Fashion.ToLower(), 0, "golden")).ToList();
            Assert.Equal(new[] { 1001, 1017 }, byName.Select(b => b.Business_ID));
            Assert.Equal("Fashion", byName[0].CatName);
            var byTownship = Wait(businesses.GetBusinessAsync("", 0, "shwe", "0a1b2c3d-0001-4a00-8000-000000000001")).ToList();
            // Rows are kept as returned, so the same business can appear more than once in this
            // search.
            Assert.Equal(new[] { 1001, 1001, 1001, 1029, 1029, 1029, 1043, 1015 }, byTownship.Select(b => b.Business_ID));

            // A lookup by id gives the bare township name, unlike the joined form in lists.
            Assert.Equal("Chanayethazan", Wait(businesses.GetBusinessAsyncByBussinessID(1001)).Township);
            Assert.Equal("Ocean Fashion House 3", Wait(businesses.GetBusinessAsyncByBussinessID(1044)).Name);
            Assert.Equal(3, Wait(businesses.GetAllCategoriesByBussinessID(1001)).Count);
            // The main category is the flagged link, so 1041 reports Restaurants although it
            // appears in the fashion list.
            Assert.Equal("Restaurants", Wait(businesses.GetMainCategoryByBussinessID(1041)).Name);
            Assert.Equal("Fashion", Wait(businesses.GetMainCategoryByBussinessID(1002)).Name);
            Assert.Single(Wait(businesses.GetAllCategoriesByBussinessID(1002)));

            var townships = new TownshipRepository();
            Assert.Equal(7, Wait(townships.GetAllTownshipAsync()).Count());
            Assert.Equal(7, Wait(townships.GetYDTspAsync()).Count());
            Assert.Equal(4, Wait(townships.GetMDTspAsync()).Count());
            // Township and category searches match a case-insensitive substring anywhere in the
            // name, as "HAN" and "ho" show.
            Assert.Equal(new[] { "Chanayethazan", "Chanmyathazi", "Bahan" }, Wait(townships.GetTownshipAsyncByName("HAN")).Select(t => t.Name));
            var categories = new CategoryRepository();
            Assert.Equal(9, Wait(categories.GetAllCategoryAsync()).Count());
            Assert.Equal(new[] { "Hotels", "Computer Shops" }, Wait(categories.GetCategoryAsyncByName("ho")).Select(c => c.Name));

            // When the top-up fails, what the local database holds still comes back.
            Unreachable = uri => true;
            // With every request failing, only the eight local rows come back, with no error.
            Assert.Equal(8, Wait(businesses.GetBusinessAsyncByCategory(Fashion, 0)).Count());
        }

        [Fact]
        public void ApiServiceSearchAnswersByQueryAndByBasicAuth()
        {
            Start();
            // The search host is not real; the proxy sends it to the local server. Both paths must
            // return the same raw JSON text.
            var byQuery = Wait(new APIServiceRepository().GetSearchResultAsync("golden", "1", Fashion, "http://api.search.example/"));
            var byAuth = Wait(APIServiceRepository.basicAuthTask("golden", "1", Fashion, "http://api.search.example/"));
            Assert.Equal(byQuery, byAuth);
            Assert.Equal(new[] { "Shwe Golden Fashion House", "Shwe Golden Fashion House 2" },
                JsonConvert.DeserializeObject<BusinessApiDTO[]>(byQuery).Select(b => b.Name));
            // Page 2 of the same search is empty and comes back as "[]".
            Assert.Equal("[]", Wait(APIServiceRepository.basicAuthTask("golden", "2", Fashion, "http://api.search.example/")));
        }
    }
}
