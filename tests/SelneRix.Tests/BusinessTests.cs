/*
 * Opens the fashion shortcut list and selects or taps rows to check the detail page. The tests
 * cover its tab strip and tab contents, the phone, mail, web and social links as OPEN events, and
 * the full-screen photo viewer with its zoom floor. They also check that empty tabs drop out, that
 * phone numbers stop at three, and that the opening-hours picker selects today. The last test
 * checks the DTO visibility properties directly, without the UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelneRix.Model;
using SelneRix.View;
using Xamarin.Forms;
using Xunit;

namespace SelneRix.Tests
{
    public class BusinessTests : AppTest
    {
        [Fact]
        public void DetailsShowProfileAboutVisitAndGallery()
        {
            Start();
            Do("tap fashion");
            var screen = Do("select businessList 0");
            // The header line lists every tab and stars the current one.
            Assert.StartsWith("== Profile   [*Profile* | About Us | Visit Us | Gallery]", screen);
            // Carriage returns are stripped so each value must match a whole indented line
            // whatever line ending the screen uses.
            foreach (var text in new[] { "Shwe Golden Fashion House", "No.10, 20 Street Chanayethazan၊ Mandalay။", "094001000", "info1001@biz1001.example", "www.biz1001.example", "www.facebook.com/biz1001", "• Export & Import", "• Car Servicing" })
                Assert.Contains("  " + text + "\n", screen.Replace("\r", ""));

            screen = Do("tap About Us");
            // About Us shows its HTML as text, so the ampersand appears escaped as &amp;.
            Assert.Contains("<h3>Bussiness Profile</h3><p class=\"mmzg\">Shwe Golden Fashion House has served Chanayethazan since 1990.</p>", screen);
            Assert.Contains("<h3>Product / Service</h3><p class=\"mmzg\">Best fashion house in town</p><p class=\"mmzg\">Home delivery &amp; repair</p>", screen);

            screen = Do("tap Visit Us");
            // Visit Us shows a map pin as the business name with its latitude and longitude.
            Assert.Contains("pin: Shwe Golden Fashion House @ 21.95, 96.08", screen);
            Assert.Contains("Closed on public holidays", screen);

            screen = Do("tap Gallery");
            // The video is shown as an embedded web view and each photo as an image line.
            Assert.Contains("web: https://www.youtube.com/embed/vid1001", screen);
            Assert.Contains("image: http://img.biz.example/1001_3.jpg", screen);
        }

        [Fact]
        public void ContactingABusinessFromItsRowAndItsDetails()
        {
            Start();
            Do("tap fashion");
            Do("tap businessList 0 call_now.png");
            Assert.Equal("OPEN: tel:094001000", LastEvent);
            Do("tap businessList 0 web.png");
            Assert.Equal("OPEN: http://www.biz1001.example/", LastEvent);
            Do("tap businessList 0 fb.png");
            Assert.Equal("OPEN: http://www.facebook.com/biz1001", LastEvent);
            Do("tap businessList 0 mail.png");
            Assert.Equal("OPEN: mailto:info1001@biz1001.example?subject=&body=", LastEvent);
            // Row 1's business has no website, so its row carries no web icon.
            Assert.DoesNotContain("web.png", Do("show").Split('\n').First(l => l.StartsWith("  1:")));

            Do("select businessList 0");
            // The same values tapped on the details page open the same URIs as the row icons.
            Do("tap 094001000");
            Assert.Equal("OPEN: tel:094001000", LastEvent);
            Do("tap info1001@biz1001.example");
            Assert.Equal("OPEN: mailto:info1001@biz1001.example?subject=&body=", LastEvent);
            Do("tap www.biz1001.example");
            Assert.Equal("OPEN: http://www.biz1001.example/", LastEvent);
            Do("tap www.facebook.com/biz1001");
            Assert.Equal("OPEN: http://www.facebook.com/biz1001", LastEvent);
        }

        [Fact]
        public void PhotosOpenFullScreenSwitchByThumbnailAndZoomNotBelowOne()
        {
            Start();
            Do("tap fashion");
            Do("select businessList 0");
            Do("tap Gallery");
            Do("tap http://img.biz.example/1001_2.jpg");
            // Tapping a gallery image pushes the full-screen viewer onto the navigation stack.
            var photo = Assert.IsType<ImageFSView>(Top);
            var big = photo.FindByName<Image>("bImg");
            Assert.Equal("http://img.biz.example/1001_2.jpg", big.Source.ToString());
            // The large image is three quarters of the screen height set in Start.
            Assert.Equal(SelneRix.Console.Program.ScreenHeight * 0.75, big.HeightRequest);
            // Thumbnails on the viewer swap the source of the same large Image rather than pushing
            // a new page.
            Do("tap http://img.biz.example/1001_3.jpg");
            Assert.Equal("http://img.biz.example/1001_3.jpg", big.Source.ToString());
            // The screen reports the current scale; a pinch to 0.1 is held at 1, so the photo
            // never shrinks below its normal size.
            Assert.Contains("(x2.5)", Do("pinch bImg 2.5"));
            Do("pinch bImg 0.1");
            Assert.Equal(1, big.Scale);

            // Built and pushed directly with two photos, so the list view is tested apart from the
            // gallery.
            var list = new ImageListView(new List<Photo> { new Photo { src = "http://img.biz.example/a.jpg" }, new Photo { src = "http://img.biz.example/b.jpg" } });
            Top.Navigation.PushAsync(list);
            var screen = Do("show");
            Assert.Contains("1: image: http://img.biz.example/b.jpg", screen);
            // Selecting any row only shows a fixed alert.
            Assert.Contains("ALERT: Item Tapped | An item was tapped. | OK", Do("select MyListView 1"));
        }

        [Fact]
        public void TabsWithoutDataAreRemovedAndPhonesAreCappedAtThree()
        {
            Start();
            Do("tap fashion");
            var screen = Do("select businessList 1");
            // The second business has no About, Visit or Gallery data, so only the Profile tab is
            // left.
            Assert.StartsWith("== Profile   [*Profile*]", screen);
            // Only three phone labels are shown; those after the first keep a leading space.
            Assert.Equal(new[] { "094431043", " 094431154", " 094431265" },
                ((BussinessDetailsPage)Top).FindByName<StackLayout>("slPhones").Children.OfType<Label>().Select(l => l.Text));
        }

        [Fact]
        public void OpeningHoursChooseTodayAmongTheDaysWithoutARemark()
        {
            // The first working-hour entry gains a remark, so the picker lists six days instead of
            // seven.
            Start(data => data["Businesses"][0]["WorkingHour"][0]["Remark"] = "Closed on Mondays");
            Do("tap fashion");
            Do("select businessList 0");
            Do("tap Visit Us");
            var hours = ((BussinessDetailsPage)Top).FindByName<StackLayout>("slOpeningHour").Children.OfType<Picker>().Single();
            Assert.Equal(6, hours.Items.Count);
            // The outcome depends on the run day: on Monday the remarked day is gone and nothing
            // is selected (-1), otherwise today's entry at 09:00 AM is selected.
            if (DateTime.Now.DayOfWeek == DayOfWeek.Monday) Assert.Equal(-1, hours.SelectedIndex);
            else Assert.StartsWith(DateTime.Now.DayOfWeek + " 09:00 AM", hours.Items[hours.SelectedIndex]);
        }

        [Fact]
        public void VisibilityPropertiesFollowTheBusinessData()
        {
            // The visibility properties return strings, not bools; IsDefaultLogoVisible returns
            // the first logo's src or falls back to guide_logo.jpg.
            var rich = new BusinessApiDTO
            {
                Emails = "a@b.example",
                Logo = new List<Logo> { new Logo { src = "http://img.example/l.png" } },
                Website = new List<Website> { new Website { URL = "" } },
                SocialProfile = new List<SocialProfile> { new SocialProfile { URL = "https://twitter.com/x" } },
            };
            // An empty website URL counts as no website, and a social profile that is not Facebook
            // leaves that icon hidden.
            Assert.Equal(("True", "http://img.example/l.png", "False", "False"), (rich.IsEmailVisible, rich.IsDefaultLogoVisible, rich.IsWebSiteVisible, rich.IsFacebookVisible));
            var bare = new BusinessApiDTO();
            Assert.Equal(("False", "guide_logo.jpg", "False", "False"), (bare.IsEmailVisible, bare.IsDefaultLogoVisible, bare.IsWebSiteVisible, bare.IsFacebookVisible));

            // The flat DTO holds plain strings, and the Facebook check ignores case, as the
            // upper-case host shows.
            var flat = new BusinessesDTO { Phones = "1", Website = "www.x.example", SocialProfile = "https://FACEBOOK.com/x" };
            Assert.Equal(("True", "True", "True", "False", "guide_logo.jpg"), (flat.IsCallVisible, flat.IsWebSiteVisible, flat.IsFacebookVisible, flat.IsEmailVisible, flat.IsDefaultLogoVisible));
            // No phones hides the call icon, and a profile value without a Facebook host hides
            // that icon.
            Assert.Equal(("False", "False"), (new BusinessesDTO().IsCallVisible, new BusinessesDTO { SocialProfile = "x" }.IsFacebookVisible));
        }
    }
}
