/*
 * Walks the main listing screens by command and counts numbered rows. It covers home search by
 * name, and by category and township chosen in their pickers, with paging as the last row appears
 * and a no-result message. It also covers the fashion shortcut with scroll paging and in-list
 * search, the live filter on the Categories tab, currency rates, and My Telbenia lists, where an
 * empty kind shows an alert.
 */
using System.Collections;
using System.Linq;
using System.Text.Json.Nodes;
using Xamarin.Forms;
using Xunit;

namespace SelneRix.Tests
{
    public class ListingTests : AppTest
    {
        [Fact]
        public void HomeSearchByNameCategoryAndTownshipPagesAndSaysWhenNothingIsFound()
        {
            // The sixth business is renamed with an ampersand so the search must carry "&" through
            // to the API.
            Start(data => data["Businesses"][5]["Name"] = "Diamond & Co Fashion House");
            Do("type searchBar Diamond & Co");
            Assert.Equal(1, RowCount(Do("tap btnSearch")));
            Do("back");
            Do("type searchBar shwe");
            var screen = Do("tap btnSearch");
            // The first page holds 20 rows, each showing name, category, address and township.
            Assert.Equal(20, RowCount(screen));
            Assert.Contains("0: Shwe Golden Fashion House | Fashion | No.10, 20 Street | Chanayethazan၊ Mandalay။", screen);
            // The next 20 come as the last row appears; "Done" shows once they are in.
            var list = Top.FindByName<ListView>("businessList");
            // Signalling that the last row appeared loads the next page; the title turns Done once
            // it is in, giving 24 rows, 20 plus 4.
            list.SendItemAppearing(list.Rows.Last().BindingContext);
            Assert.True(Platform.Current.PumpUntil(() => Top.Title == "Done"));
            Assert.Equal(24, ((ICollection)list.ItemsSource).Count);

            Do("back");
            Do("tap catEntry");
            // The category picker filters as you type; selecting a row returns to home with its
            // name filled in.
            Assert.Equal(1, RowCount(Do("type searchBar fash")));
            Assert.Contains("Fashion[ဖက္ရွင္]", Do("select categoryList 0"));
            Do("tap tspEntry");
            Assert.Contains("Chanayethazan[ခ်မ္းေအးသာစံ]", Do("select townshipList 1"));
            screen = Do("tap btnSearch");
            // With a category and a township chosen, the result header shows the category.
            // Substring(5) strips the "  0: " prefix to leave the name.
            Assert.StartsWith("== Fashion[ဖက္ရွင္]", screen);
            Assert.Equal(new[] { "Shwe Golden Fashion House", "Shwe Lucky Fashion House" },
                screen.Split('\n').Where(l => l.StartsWith("  0:") || l.StartsWith("  1:")).Select(l => l.Split(" | ")[0].Substring(5)));

            Do("back");
            Do("type searchBar no such business");
            screen = Do("tap btnSearch");
            // No match shows the message and no rows.
            Assert.Contains("No record found!", screen);
            Assert.Equal(0, RowCount(screen));
        }

        [Fact]
        public void ShortcutListsItsCategoryNarrowsByNameAndListsAllAgainWhenCleared()
        {
            Start();
            var screen = Do("tap fashion");
            Assert.StartsWith("== ဖက္ရွင္", screen);
            Assert.Equal(20, RowCount(screen));
            // Scrolling loads the rest of the category, 29 rows in all.
            Assert.Equal(29, RowCount(Do("scroll businessList")));
            Do("type searchBar golden");
            Assert.Equal(2, RowCount(Do("search searchBar")));
            // Clearing the text, with no search command, brings back the first 20 rows.
            Assert.Equal(20, RowCount(Do("type searchBar")));
            Do("type searchBar zzz");
            screen = Do("search searchBar");
            Assert.Contains("No record found!", screen);
            Assert.Equal(0, RowCount(screen));
        }

        [Fact]
        public void CategoriesTabNarrowsAsYouTypeAndOpensTheCategory()
        {
            Start();
            Assert.Equal(9, RowCount(Do("tap Categories")));
            // Typing filters the category list with no search command.
            var screen = Do("type searchBar hot");
            Assert.Equal(1, RowCount(screen));
            Assert.Equal(0, RowCount(Do("type searchBar nothing like it")));
            Do("type searchBar hot");
            screen = Do("select categoryList 0");
            Assert.StartsWith("== Hotels[ဟိုတယ္မ်ား]", screen);
            // The opened category page lists its own businesses, the first with Hotel in its name.
            Assert.Contains("Hotel", screen.Split('\n').First(l => l.StartsWith("  0:")));
        }

        [Fact]
        public void CurrencyRatesShowTwelveCurrenciesWithKrwPerOne()
        {
            Start();
            Do("menu");
            var screen = Do("tap Currency Exchange Rate");
            Assert.Equal(12, RowCount(screen));
            Assert.Contains("0: image: USD.png | United State Dollar | USD | 2100", screen);
            // Each rate is per one unit, so the won shows a fraction-sized rate rather than a
            // per-100 figure.
            Assert.Contains("9: image: KRW.png | Korean Won | KRW | 1.52", screen);
        }

        [Fact]
        public void MyTelbeniaListsRunningEntriesAndLeavesAnEmptyKindWithAnAlert()
        {
            // Removing the only promotions entry leaves that kind empty.
            Start(data => data["Events"].AsArray().Remove(data["Events"].AsArray().First(e => (string)e["Kind"] == "promotions")));
            Do("tap My Telbenia");
            var screen = Do("tap my_telbenia_event.png");
            Assert.StartsWith("== Events", screen);
            Assert.Equal(2, RowCount(screen));
            // Event times show the month name, a two-digit day, the year and a 12-hour clock, from
            // start until end.
            Assert.Matches(@"0: Thingyan Music Festival \| image: \S+thingyan.jpg \| From \w+ \d\d, \d{4} 10:00 AM until \w+ \d\d, \d{4} 06:00 PM \| Mandalay Palace Grounds", screen);
            Do("back");
            // An empty kind shows an alert instead of opening a list; answering OK leaves you on
            // My Telbenia.
            Assert.Contains("ALERT: Promotions | Currently, there is no promotions.  Please check back later. | OK", Do("tap my_telbenia_promos.png"));
            Assert.StartsWith("== My Telbenia", Do("answer OK"));
        }
    }
}
