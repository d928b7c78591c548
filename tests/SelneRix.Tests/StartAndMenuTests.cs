/*
 * Exercises the start screen, the menu, the info pages and the emergency tab through AppTest's
 * text commands. Each test calls Start first, then drives the app with Do commands such as menu,
 * tap, back and answer. It then checks the returned screen text, the page type on Top, or
 * LastEvent, which records the latest dial or open action.
 */
using SelneRix.View;
using Xunit;

namespace SelneRix.Tests
{
    public class StartAndMenuTests : AppTest
    {
        [Fact]
        public void StartShowsHomeTabsWithItsAppearingTexts()
        {
            var screen = Start();
            Assert.StartsWith("== Home   [*Home* | Categories | My Telbenia | Emergency]", screen);
            Assert.Contains("[All Categories]", screen);
            Assert.Contains("[All Townships]", screen);
            Assert.Contains("image: fashion_shop.png", screen);
            Assert.Contains("<Add your business listing in here!>", screen);
        }

        [Fact]
        public void MenuItemsOpenTheirPagesAndBackReturns()
        {
            Start();
            Assert.Contains("3: Contact Us", Do("menu"));
            // Each pair ties a menu title to the page type that tapping it must put on Top.
            var pages = new[] { ("Add Listing", typeof(BusinessInfo)), ("Currency Exchange Rate", typeof(CurrencyExchangeRate)), ("About Us", typeof(AboutUs)), ("Contact Us", typeof(ContactUs)) };
            foreach (var (title, type) in pages)
            {
                // Back lands on Home, so the menu is reopened whenever show no longer starts with
                // the menu header.
                if (!Do("show").StartsWith("== Menu")) Do("menu");
                Do("tap " + title);
                Assert.IsType(type, Top);
                Assert.StartsWith("== Home", Do("back"));
            }
        }

        [Fact]
        public void AboutUsLinkOpensThePublisherSite()
        {
            Start();
            Do("menu");
            Assert.Contains("Welcome to the SelneRix", Do("tap About Us"));
            Do("tap lblmmrd");
            Assert.Equal("OPEN: http://www.directory-publisher.example/", LastEvent);
        }

        [Fact]
        public void ContactUsDialsThePhoneDigitsAndOpensTheWebsite()
        {
            Start();
            Do("menu");
            Do("tap Contact Us");
            Do("tap lblPhone");
            Assert.Equal("DIAL: 025550100", LastEvent);
            Do("tap lblWS");
            Assert.Equal("OPEN: http://www.directory.example/en/", LastEvent);
        }

        [Fact]
        public void EmergencyDialsAfterYesOnlyAndTheHelplineAtOnce()
        {
            Start();
            Do("tap Emergency");
            Assert.Contains("ALERT: Question? | Are you sure want to call this Police Station phone! | Yes / No", Do("tap slPS"));
            Do("answer Yes");
            Assert.Equal("DIAL: 199", LastEvent);
            Do("tap slAmb");
            // Answering No must not dial, so LastEvent still holds the dial made after Yes above.
            Do("answer No");
            Assert.Equal("DIAL: 199", LastEvent);
            // This entry dials at once, with no question to answer first.
            Do("tap slEUN");
            Assert.Equal("DIAL: 020000000", LastEvent);
        }
    }
}
