// Replacement for the web APIs that SelneRix calls (listing, business, city events and exchange-rate hosts),
// which cannot be reached here. The app reaches it through the http proxy setting; it answers by the
// request's Host and path from its data file (data.json), doing the searches, paging and date windows for real.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Logging;

namespace ListingApi
{
    public class ListingApiServer
    {
        const int SearchPageSize = 20;
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNamingPolicy = null };

        readonly JsonObject data;
        readonly WebApplication app;

        // The free listings posted, in order.
        public List<JsonObject> FreeListings { get; } = new List<JsonObject>();

        public ListingApiServer(string dataPath, string url)
        {
            data = JsonNode.Parse(File.ReadAllText(dataPath)).AsObject();
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            app = builder.Build();
            app.Run(Answer);
        }

        public static void Main(string[] args)
        {
            var dataPath = args.SkipWhile(a => a != "--data").Skip(1).FirstOrDefault() ?? Path.Combine(AppContext.BaseDirectory, "data.json");
            var url = args.SkipWhile(a => a != "--urls").Skip(1).FirstOrDefault() ?? "http://127.0.0.1:5080";
            new ListingApiServer(dataPath, url).app.Run();
        }

        public Task StartAsync() => app.StartAsync();
        public Task StopAsync() => app.StopAsync();

        static DateTime Today => DateTime.Today;
        JsonArray Array(string name) => data[name].AsArray();
        static string Str(JsonNode node, string name) => node[name]?.GetValue<object>()?.ToString() ?? "";
        static bool Has(string value, string part) => value.IndexOf(part.Replace("''", "'"), StringComparison.OrdinalIgnoreCase) >= 0;
        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        async Task Answer(HttpContext context)
        {
            var request = context.Request;
            var host = request.Host.Host.ToLowerInvariant();
            // Split the path as sent, so that an escaped '/' stays inside its segment.
            var segments = new Uri(new Uri("http://" + host), context.Features.Get<IHttpRequestFeature>().RawTarget).AbsolutePath.Split('/').SkipWhile(s => s == "").ToList();
            if (segments.Count > 0 && segments[^1] == "") segments.RemoveAt(segments.Count - 1);
            string Query(string name) => request.Query[name].ToString();
            object answer = null;

            if (Same(request.Headers.Authorization.ToString().Split(' ')[0], "Basic"))
            {
                var parts = Encoding.UTF8.GetString(Convert.FromBase64String(request.Headers.Authorization.ToString().Substring(6))).Split(':');
                answer = PageSearch(parts[0], parts[1], parts[2]);
            }
            else if (segments.LastOrDefault() == "search" && request.Query.ContainsKey("query"))
                answer = PageSearch(Query("query"), Query("page"), Query("category_unique_id"));
            else if (host == "api.listings.example" && segments.Contains("Categories"))
                answer = Array("Categories").Where(c => Has(Str(c, "Name"), Query("catName")) || Has(Str(c, "Name_Myanmar"), Query("catName")))
                    .OrderBy(c => Str(c, "Code_Order")).Select(Category);
            else if (host == "api.listings.example" && segments.LastOrDefault() == "version")
                answer = new { Version = Str(data, "Version") };
            else if (host == "api.bizlistings.example" && segments.Count > 1)
                answer = await BizListings(context, segments.Skip(1).ToList(), Query);
            else if (host == "api.cityevents.example" && segments.Count == 2)
            {
                var day = DateTime.ParseExact(segments[1], "yyyy-M-d", CultureInfo.InvariantCulture);
                answer = Array("Events").Where(e => Str(e, "Kind") == segments[0]
                        && Today.AddDays((int)e["StartDays"]) <= day && day <= Today.AddDays((int)e["EndDays"]))
                    .Select(e => new
                    {
                        event_name = Str(e, "event_name"),
                        image = Str(e, "image"),
                        start_date = Today.AddDays((int)e["StartDays"]).AddHours(10).ToString("yyyy-MM-dd HH:mm:ss"),
                        end_date = Today.AddDays((int)e["EndDays"]).AddHours(18).ToString("yyyy-MM-dd HH:mm:ss"),
                        address = Str(e, "address"),
                    });
            }
            else if (host == "forex.cbm.gov.mm" && request.Path.Value == "/api/latest")
                answer = new { info = "Central Bank of Myanmar", description = "Official reference exchange rates", timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), rates = data["Rates"] };

            if (answer == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(JsonSerializer.Serialize(answer, Json));
        }

        async Task<object> BizListings(HttpContext context, List<string> s, Func<string, string> query)
        {
            if (s[0] == "Township")
                return Array("Townships").Where(t => Has(Str(t, "Name"), query("Name")) || Has(Str(t, "Name_Myanmar"), query("Name")))
                    .OrderBy(t => Str(t, "Code_Order"))
                    .Select(t => new { Township_ID = Str(t, "Township_ID"), Name = Str(t, "Name"), Name_Myanmar = Str(t, "Name_Myanmar"), Name_Myanmar3 = "" });
            if (s[0] == "search")
                return Search(query("bizname"), query("CatID"), query("TspID"), query("BrandName"), null)
                    .Skip(int.Parse(query("skipCount"))).Take(int.Parse(query("takeCount"))).Select(ApiDto);
            if (!s[0].StartsWith("keyID=", StringComparison.OrdinalIgnoreCase)) return null;
            var rest = s.Skip(1).ToList();
            switch (rest.FirstOrDefault())
            {
                case "modifiedcount": return new[] { new { TotalCount = Changed(rest[1], rest[2]).Count() } };
                case "cats-count": return new[] { new { TotalCount = ChangedCategories(rest[1], rest[2]).Count() } };
                case "modifieddate": return Changed(rest[1], rest[2]).Skip(int.Parse(rest[3])).Take(int.Parse(rest[4])).Select(AdsBiz);
                case "cats": return ChangedCategories(rest[1], rest[2]).Skip(int.Parse(rest[3])).Take(int.Parse(rest[4]));
                case "freelisting": return await StoreFreeListing(context);
            }
            if (rest.Count == 1)
                return Array("Businesses").Where(b => Str(b, "Business_ID") == rest[0]).Select(Flat);
            if (rest.Count == 2)
            {
                var business = Array("Businesses").FirstOrDefault(b => Str(b, "Business_ID") == rest[0]);
                var ids = business?["Categories"].AsArray().Select(c => c.GetValue<string>()).Take(rest[1] == "1" ? 1 : int.MaxValue) ?? Enumerable.Empty<string>();
                return ids.Select(id => Category(Array("Categories").First(c => Same(Str(c, "Category_ID"), id))));
            }
            if (rest.Count == 6)
            {
                string Filter(string segment) => Uri.UnescapeDataString(segment).Trim();
                return Search(Filter(rest[2]), Filter(rest[0]), Filter(rest[1]), "", rest[3] == "1")
                    .Skip(int.Parse(rest[4])).Take(int.Parse(rest[5])).Select(Flat);
            }
            return null;
        }

        IEnumerable<JsonNode> Search(string name, string categoryId, string townshipId, string brandName, bool? ads) =>
            Array("Businesses").Where(b =>
                    (string.IsNullOrEmpty(name) || Has(Str(b, "Name"), name) || Has(Str(b, "Name_Myanmar"), name))
                    && (string.IsNullOrEmpty(categoryId) || b["Categories"].AsArray().Any(c => Same(c.GetValue<string>(), categoryId)))
                    && (string.IsNullOrEmpty(townshipId) || Same(Str(b, "Township_ID"), townshipId))
                    && (string.IsNullOrEmpty(brandName) || Has(Str(b, "BrandNames"), brandName))
                    && (ads == null || (b["ModifiedDaysAgo"] != null) == ads))
                .OrderByDescending(b => (double)b["Points"]).ThenBy(b => Str(b, "Code_Order"));

        object PageSearch(string name, string page, string categoryId)
        {
            int.TryParse(page, out var number);
            return Search(name, categoryId, "", "", null).Skip(Math.Max(0, number - 1) * SearchPageSize).Take(SearchPageSize).Select(ApiDto);
        }

        static bool InWindow(JsonNode business, string from, string to)
        {
            if (business["ModifiedDaysAgo"] == null) return false;
            var modified = Today.AddDays(-(int)business["ModifiedDaysAgo"]);
            return DateTime.Parse(from, CultureInfo.InvariantCulture) <= modified && modified <= DateTime.Parse(to, CultureInfo.InvariantCulture);
        }

        IEnumerable<JsonNode> Changed(string from, string to) =>
            Array("Businesses").Where(b => InWindow(b, from, to)).OrderBy(b => (int)b["Business_ID"]);

        IEnumerable<object> ChangedCategories(string from, string to) =>
            Changed(from, to).SelectMany(b => b["Categories"].AsArray().Select((c, i) => new
            {
                BizCat_ID = (int)b["Business_ID"] * 10 + i,
                Business_ID = (int)b["Business_ID"],
                Category_ID = c.GetValue<string>(),
                Main = i == 0 ? 1 : 0,
            }));

        async Task<object> StoreFreeListing(HttpContext context)
        {
            var listing = (await JsonNode.ParseAsync(context.Request.Body)).AsObject();
            if (new[] { "business_name", "address", "contact_phones" }.Any(f => string.IsNullOrWhiteSpace(Str(listing, f))))
                return new { id = 0 };
            lock (FreeListings)
            {
                FreeListings.Add(listing);
                return new { id = FreeListings.Count };
            }
        }

        static object Category(JsonNode c) => new
        {
            Category_ID = Str(c, "Category_ID"),
            Name = Str(c, "Name"),
            Name_Myanmar = Str(c, "Name_Myanmar"),
            Name_Myanmar3 = Str(c, "Name_Myanmar3"),
            Code_Order = Str(c, "Code_Order"),
        };

        JsonNode Township(JsonNode b) => Array("Townships").First(t => Same(Str(t, "Township_ID"), Str(b, "Township_ID")));
        JsonNode Division(JsonNode t) => Array("Divisions").First(d => Same(Str(d, "Division_ID"), Str(t, "Division_ID")));

        List<JsonNode> CategoriesOf(JsonNode b) =>
            b["Categories"].AsArray().Select(id => Array("Categories").First(c => Same(Str(c, "Category_ID"), id.GetValue<string>()))).ToList();

        static string First(JsonNode b, string list, string field) => b[list]?.AsArray().FirstOrDefault()?[field]?.GetValue<string>() ?? "";
        static string Text(JsonNode node) => node?.ToJsonString() ?? "";

        // The search form (BusinessApiDTO): lists stay lists.
        object ApiDto(JsonNode b)
        {
            var township = Township(b);
            var division = Division(township);
            var categories = CategoriesOf(b);
            return new
            {
                Business_ID = (int)b["Business_ID"],
                Name = Str(b, "Name"),
                Name_Myanmar = Str(b, "Name_Myanmar"),
                Name_Myanmar3 = Str(b, "Name_Myanmar3"),
                Phones = Str(b, "Phones"),
                Emails = Str(b, "Emails"),
                Address = Str(b, "Address"),
                AddressMyanmar = Str(b, "AddressMyanmar"),
                Township_ID = Str(b, "Township_ID"),
                Township = Str(township, "Name"),
                TownshipMyanmar = Str(township, "Name_Myanmar"),
                Points = (double)b["Points"],
                BusinessProfile = b["BusinessProfile"]?.GetValue<string>(),
                Website = b["Website"],
                Logo = b["Logo"],
                SocialProfile = b["SocialProfile"],
                ProductService = b["ProductService"]?.GetValue<string>(),
                Specialization = b["Specialization"],
                GoogleMap = b["GoogleMap"],
                WorkingHour = b["WorkingHour"],
                VideoLink = b["VideoLink"],
                Photos = b["Photos"],
                OtherBusinessCategories = categories.Count > 1 ? categories.Skip(1).Select(c => new { Text = Str(c, "Name"), Value = Str(c, "Category_ID") }) : null,
                CatName = Str(categories[0], "Name"),
                CatNameMyanmar = Str(categories[0], "Name_Myanmar"),
                CatNameMyanmar3 = "",
                CatNames = string.Join(", ", categories.Select(c => Str(c, "Name"))),
                BrandNames = Str(b, "BrandNames"),
                State = Str(division, "Name"),
                StateMyanmar = Str(division, "Name_Myanmar"),
            };
        }

        // The flat form (Businesses, BusinessesDTO): one string a field.
        object Flat(JsonNode b)
        {
            var township = Township(b);
            var category = CategoriesOf(b)[0];
            return new
            {
                Business_ID = (int)b["Business_ID"],
                Name = Str(b, "Name"),
                Name_Myanmar = Str(b, "Name_Myanmar"),
                Name_Myanmar3 = Str(b, "Name_Myanmar3"),
                Phones = Str(b, "Phones"),
                Emails = Str(b, "Emails"),
                Address = Str(b, "Address"),
                Township_ID = Str(b, "Township_ID"),
                Township = Str(township, "Name") + ", " + Str(Division(township), "Name"),
                Points = (double)b["Points"],
                BusinessProfile = Str(b, "BusinessProfile"),
                Website = First(b, "Website", "URL"),
                Logo = First(b, "Logo", "src"),
                SocialProfile = First(b, "SocialProfile", "URL"),
                ProductService = Str(b, "ProductService"),
                Specialization = Text(b["Specialization"]),
                GoogleMap = Text(b["GoogleMap"]),
                WorkingHour = Text(b["WorkingHour"]),
                VideoLink = Text(b["VideoLink"]),
                Photos = Text(b["Photos"]),
                CatName = Str(category, "Name"),
                CatNameMyanmar = Str(category, "Name_Myanmar"),
                CatNameMyanmar3 = "",
                Code_Order = Str(b, "Code_Order"),
            };
        }

        // The ads form: PackageInfo holds each package part as "{...Axxx...}", joined by ", " within [ ]; none when the ad has no package.
        object AdsBiz(JsonNode b)
        {
            var parts = new List<string>();
            void Part(string code, JsonNode value)
            {
                if (value != null) parts.Add("{\"Code\":\"" + code + "\",\"Value\":" + JsonSerializer.Serialize(value is JsonValue ? value.GetValue<string>() : value.ToJsonString()) + "}");
            }
            Part("A002", b["Photos"]);
            Part("A003", b["Specialization"]);
            Part("A005", b["WorkingHour"]);
            Part("A008", b["Website"]);
            Part("A009", b["SocialProfile"]);
            Part("A010", b["GoogleMap"]);
            Part("A011", b["VideoLink"]);
            Part("A013", b["ProductService"]);
            Part("A014", b["BusinessProfile"]);
            var township = Township(b);
            return new
            {
                Advertisement_ID = (int)b["Business_ID"],
                Name = Str(b, "Name"),
                Name_Myanmar = Str(b, "Name_Myanmar"),
                Name_Myanmar3 = Str(b, "Name_Myanmar3"),
                Phones = Str(b, "Phones"),
                Address = Str(b, "Address"),
                Emails = Str(b, "Emails"),
                Township_ID = Str(b, "Township_ID"),
                Township = Str(township, "Name"),
                Point = (double)b["Points"],
                Website = First(b, "Website", "URL"),
                Logo = First(b, "Logo", "src"),
                PackageInfo = parts.Count == 0 ? null : "[" + string.Join(", ", parts) + "]",
                Code_Order = Str(b, "Code_Order"),
            };
        }
    }
}
