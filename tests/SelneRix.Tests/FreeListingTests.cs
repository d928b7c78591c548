/*
 * OpenForm starts the app and follows the home link to the free-listing form, returning that page
 * for direct checks. One test fills every field, sends the form and reads the posted listing back
 * from Api.FreeListings, then checks that OK goes home. The others check that required-field and
 * address messages block the send, and that the entry behaviours colour bad addresses and cap text
 * length.
 */
using SelneRix.View;
using Xamarin.Forms;
using Xunit;

namespace SelneRix.Tests
{
    public class FreeListingTests : AppTest
    {
        BusinessInfo OpenForm()
        {
            Start();
            Do("tap Add your business listing in here!");
            return Assert.IsType<BusinessInfo>(Top);
        }

        [Fact]
        public void SentListingArrivesAtTheApiThenHomeOpens()
        {
            OpenForm();
            var screen = Do("show");
            // Before any pick, the township picker shows its All Townships entry.
            Assert.Contains("Township: All Townships", screen);
            Do("type BizName Acme Shop");
            Do("type BizPhNo 09-555");
            Do("type BizWebsite www.acme.example");
            Do("type BizAdd 1 Main St");
            // The pick commands return the updated screen, showing the chosen township and
            // category names.
            Assert.Contains("Township: Mahaaungmye", Do("pick pickerTownship 2"));
            Assert.Contains("Category: Hotels", Do("pick pickerCat 3"));
            Do("type ContName Aye Aye");
            Do("type ContPhNo 0912345");
            // A successful send shows this confirmation alert; Home opens only after it is
            // answered.
            Assert.Contains("ALERT: Metro Mobile Guide | Your data have been sent to our server.", Do("tap btnSend"));

            // Each posted listing is stored as JSON, so exactly one must have arrived.
            var listing = Assert.Single(Api.FreeListings);
            Assert.Equal("Acme Shop", (string)listing["business_name"]);
            Assert.Equal("09-555", (string)listing["phones"]);
            Assert.Equal("www.acme.example", (string)listing["website"]);
            Assert.Equal("1 Main St", (string)listing["address"]);
            // The township is sent as its id in upper case, not as the name shown on the form.
            Assert.Equal("0A1B2C3D-0002-4A00-8000-000000000002", (string)listing["township_id"]);
            Assert.Equal("Hotels", (string)listing["category_name"]);
            Assert.Equal("Aye Aye", (string)listing["contact_person"]);
            // The platform field is a fixed value, not something entered on the form.
            Assert.Equal("UWP", (string)listing["user_platform"]);

            Do("answer OK");
            Assert.IsType<SelneRix.MyHome>(Top);
        }

        [Fact]
        public void RequiredAndFormatMessagesStopTheSend()
        {
            var form = OpenForm();
            // Sending an empty form shows all six required-field messages at once.
            var screen = Do("tap btnSend");
            foreach (var message in new[] { "Business Name is required!", "Business address is required!", "Township is required!", "Category is required!", "Contact person name is required!", "Contact phone no is required!" })
                Assert.Contains(message, screen);
            Do("type BizName Acme Shop");
            Do("type BizAdd 1 Main St");
            Do("pick pickerTownship 2");
            Do("pick pickerCat 3");
            Do("type ContName Aye Aye");
            Do("type ContPhNo 0912345");
            // Each bad address alone shows its message and stops the send.
            foreach (var (entry, bad, label) in new[] { ("BizEmail", "not-an-address", "lblBizEmail"), ("BizWebsite", "not a site", "lblWeb"), ("ContEmail", "also bad", "lblContEmail") })
            {
                // Each pass sets one bad address, sends, expects its label and no post, then types
                // nothing to clear the field so only one address is bad at a time.
                Do("type " + entry + " " + bad);
                Do("tap btnSend");
                Assert.True(form.FindByName<Label>(label).IsVisible);
                Assert.Empty(Api.FreeListings);
                Do("type " + entry);
            }
            // A valid address hides its message, and the send then posts the email.
            Do("type BizEmail me@acme.example");
            Assert.False(form.FindByName<Label>("lblBizEmail").IsVisible);
            Assert.Contains("ALERT: Metro Mobile Guide", Do("tap btnSend"));
            Assert.Equal("me@acme.example", (string)Assert.Single(Api.FreeListings)["emails"]);
        }

        [Fact]
        public void BehavioursColourBadAddressesAndCutAt255()
        {
            var form = OpenForm();
            Do("type BizEmail nope");
            // The email behaviour turns the text red while the address is invalid and back to
            // default once it is valid.
            Assert.Equal(Color.Red, form.FindByName<Entry>("BizEmail").TextColor);
            Do("type BizEmail me@acme.example");
            Assert.Equal(Color.Default, form.FindByName<Entry>("BizEmail").TextColor);
            Do("type BizWebsite nope");
            Assert.Equal(Color.Red, form.FindByName<Entry>("BizWebsite").TextColor);
            // A full URL with a scheme and a path counts as a valid website.
            Do("type BizWebsite http://www.acme.example/shop");
            Assert.Equal(Color.Default, form.FindByName<Entry>("BizWebsite").TextColor);
            // Typing 300 characters leaves only the first 255 in the entry.
            Do("type ContName " + new string('x', 300));
            Assert.Equal(255, form.FindByName<Entry>("ContName").Text.Length);
        }
    }
}
