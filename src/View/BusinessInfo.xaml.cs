/*
 * Runs a free-listing entry form. On construction it loads categories and townships into two
 * pickers, each topped by a placeholder item at index 0, and per-field handlers show or hide
 * matching error labels as the user types. When the send button fires, Validate rechecks the
 * fields and network connectivity. The entries are then trimmed into a BizInfo, with blank
 * optional fields set to a single space, and passed to BusinessInfoRepository.InsertFreeListing. A
 * positive returned id brings a confirmation alert and navigation to MyHome, and any exception is
 * shown in an alert.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelneRix.Model;

namespace SelneRix.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BusinessInfo : ContentPage
	{
        /// <summary>
        /// Used with RegexOptions.IgnoreCase by both email change handlers and by Validate, so
        /// letter case in an address does not affect the match.
        /// </summary>
        private const string emailRegex = "^(?(\")(\".+?(?<!\\\\)\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))(?(\\[)(\\[(\\d{1,3}\\.){3}\\d{1,3}\\])|(([0-9a-z][-\\w]*[0-9a-z]*\\.)+[a-z0-9][\\-a-z0-9]{0,22}[a-z0-9]))$";
        private const string webRegex = "^http(s)?://([\\w-]+.)+[\\w-]+(/[\\w- ./?%&=])?$";

        /// <summary>
        /// Both repositories are read by BindPicker to fill the two pickers.
        /// </summary>
        Repositories.CategoryRepository catRepository = new Repositories.CategoryRepository();
        Repositories.TownshipRepository townshipRepository = new Repositories.TownshipRepository();

		public BusinessInfo ()
		{
			// Must run before BindPicker, because BindPicker assigns to pickerCat and
			// pickerTownship, which the XAML loader creates here.
			InitializeComponent ();
            this.Title = "Free Listing Entry";
            // BindPicker is async void, so the constructor returns before any data arrives; the
            // pickers stay empty until both awaits complete.
            BindPicker();

        }

        protected override void OnAppearing()
        {
        }

        private async void BindPicker()
        {
            //******Bind Category********//
            var catresults = await catRepository.GetAllCategoryAsyncApi("");
            var categories = catresults.ToList();
            // The placeholder sits at index 0, and Validate treats index 0 as no choice, so "All
            // Categories" can never be submitted.
            categories.Insert(0,new Category { Category_ID = "0", Name = "All Categories" , Name_Myanmar= "", Name_Myanmar3 = "" });
            pickerCat.ItemsSource = categories;
            // Setting the index raises pickerCat_SelectedIndexChanged, but that handler's > 0
            // check leaves lblBizCat untouched on this first selection.
            pickerCat.SelectedIndex = 0;

            //******Bind Township********//
            var tspsresult = await townshipRepository.GetAllTownshipsAsyncApi("");
            var townships = tspsresult.ToList();
            townships.Insert(0, new Township { Township_ID = "0", Name = "All Townships" , Name_Myanmar ="", Name_Myanmar3 = "" });
            pickerTownship.ItemsSource = townships;
            pickerTownship.SelectedIndex = 0;

        }

        void pickerCat_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            // This only hides the label. Moving back to the placeholder does not show it again;
            // Validate does that when Send is pressed.
            if (((Picker)sender).SelectedIndex > 0)
            {
                lblBizCat.IsVisible = false;
            }
        }
        void pickerTownship_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            if (((Picker)sender).SelectedIndex > 0)
            {
                lblBizTsp.IsVisible = false;
            }
        }

        void BizName_TextChanged(System.Object sender, System.EventArgs e)
        {
            // Same pattern as the address, contact name and contact phone handlers: the label
            // shows for empty text and hides otherwise.
            if (string.IsNullOrEmpty(((Entry)sender).Text))
            {
                lblBizName.IsVisible = true;
            }
            else
            {
                lblBizName.IsVisible = false;
            }
        }

        void BizEmail_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Unlike Validate, which skips an empty email field, this check runs on any text. The
            // label shown while typing can therefore differ from the result at send time.
            if (!System.Text.RegularExpressions.Regex.IsMatch(((Entry)sender).Text, emailRegex, RegexOptions.IgnoreCase))
            {
                lblBizEmail.IsVisible = true;
            }
            else
            {
                lblBizEmail.IsVisible = false;
            }
        }

        void BizAdd_TextChanged(System.Object sender, System.EventArgs e)
        {
             if (string.IsNullOrEmpty(((Entry)sender).Text))
            {
                lblBizAdd.IsVisible = true;
            }
            else
            {
                lblBizAdd.IsVisible = false;
            }
        }

        void ContName_TextChanged(System.Object sender, System.EventArgs e)
        {
             if (string.IsNullOrEmpty(((Entry)sender).Text))
            {
                lblContName.IsVisible = true;
            }
            else
            {
                lblContName.IsVisible = false;
            }
        }

        void ContPhNo_TextChanged(System.Object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(((Entry)sender).Text))
            {
                lblContPhNo.IsVisible = true;
            }
            else
            {
                lblContPhNo.IsVisible = false;
            }
        }

        void ContEmail_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            if (!Regex.IsMatch(((Entry)sender).Text, emailRegex, RegexOptions.IgnoreCase))
            {
                lblContEmail.IsVisible = true;
            }
            else
            {
                lblContEmail.IsVisible = false;
            }
        }
        bool IsUrlValid(string url)
        {
            // A new Regex is built on every call, from both Website_TextChanged and Validate.
            Regex reg = new Regex("^(http|https|ftp|)\\://|[a-zA-Z0-9\\-\\.]+\\.[a-zA-Z](:[a-zA-Z0-9]*)?/?([a-zA-Z0-9\\-\\._\\?\\,\\'/\\\\\\+&amp;%\\$#\\=~])*[^\\.\\,\\)\\(\\s]$", RegexOptions.IgnoreCase);
            return reg.IsMatch(url);
        }
        void Website_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Empty text skips the check and leaves lblWeb as it was; Validate likewise accepts an
            // empty website.
            if (!string.IsNullOrEmpty(((Entry)sender).Text))
            {
                if (!IsUrlValid(((Entry)sender).Text))
                {
                    lblWeb.IsVisible = true;
                }
                else
                {
                    lblWeb.IsVisible = false;
                }
            }
        }

        async void Send_SendButtonProcess(object sender, EventArgs e)
        {
            try
            {
                // When Validate returns false, nothing else happens here; its error labels are
                // already visible.
                if (Validate())
                {

                    // Validate has rejected index 0, so these are items from the loaded lists and
                    // carry real ids and names.
                    Category selectedCat = (Category)pickerCat.SelectedItem;
                    Township selectedTsp = (Township)pickerTownship.SelectedItem;

                    BizInfo regdata = new BizInfo();
                    regdata.business_name = BizName.Text.Trim();
                    // The one entered name fills all three name variants.
                    regdata.business_name_mm = regdata.business_name;
                    regdata.business_name_mm3 = regdata.business_name;

                    // Blank optional fields are sent as a single space rather than empty. The same
                    // rule applies to phones, website, contact_email and postalcode below.
                    if (string.IsNullOrEmpty(BizEmail.Text))
                    {
                        regdata.emails = " ";
                    }
                    else
                    {
                        regdata.emails = BizEmail.Text.Trim();
                    }
                    // BizPhNo is not checked by Validate, so any text is passed through after
                    // trimming.
                    if (string.IsNullOrEmpty(BizPhNo.Text))
                    {
                        regdata.phones = " ";
                    }
                    else
                    {
                        regdata.phones = BizPhNo.Text.Trim();
                    }

                    if (string.IsNullOrEmpty(BizWebsite.Text))
                    {
                        regdata.website = " ";
                    }
                    else
                    {
                        regdata.website = BizWebsite.Text.Trim();
                    }

                    
                    // Validate has rejected empty address, contact name and contact phone.
                    // Whitespace-only input still passes Validate, though, and becomes an empty
                    // string after Trim.
                    regdata.address = BizAdd.Text.Trim();
                    regdata.category_id = selectedCat.Category_ID;
                    regdata.category_name = selectedCat.Name;
                    regdata.township_id = selectedTsp.Township_ID;
                    regdata.township = selectedTsp.Name;
                    regdata.contact_person = ContName.Text.Trim();
                    regdata.contact_phones = ContPhNo.Text.Trim();

                    if (string.IsNullOrEmpty(ContEmail.Text))
                    {
                        regdata.contact_email = " ";
                    }
                    else
                    {
                        regdata.contact_email = ContEmail.Text.Trim();
                    }

                    // UWP and any unrecognised platform string both fall to the default branch,
                    // giving "UWP".
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                            regdata.user_platform = "iOS";
                            break;
                        case Device.Android:
                            regdata.user_platform = "Android";
                            break;
                        case Device.WinPhone:
                            regdata.user_platform = "WinPhone";
                            break;
                        case Device.UWP:
                        default:
                            regdata.user_platform = "UWP";
                            break;
                    }

                    regdata.postalcode = " ";

                    SelneRix.Repositories.BusinessInfoRepository repository = new SelneRix.Repositories.BusinessInfoRepository();
                    SelneRix.Model.BizRegistrationResultModel res = await repository.InsertFreeListing(regdata);
                    // A zero or negative id brings no alert and no navigation, and the form keeps
                    // its entries.
                    if (res.id > 0)
                    {
                        await DisplayAlert("Metro Mobile Guide", "Your data have been sent to our server.\n We will contact back to you soon to publish your data in Metro Guide.", "OK");
                        goToHomePage();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures from building the record, the repository call, the alert or the
                // navigation all land here and show the exception's own message.
                await DisplayAlert("Error Message", ex.Message, "OK");
            }
        }

        void goToHomePage()
        {
            MyHome home = new MyHome();
            // The push is not awaited, so this method returns before navigation finishes; this
            // form page stays beneath MyHome on the navigation stack.
            Navigation.PushAsync(home);
        }

        private bool Validate()
        {
            // Every check runs with no early return, so all error labels update in one pass. For
            // example, a blank name together with the category placeholder shows both lblBizName
            // and lblBizCat.
            bool retVal = true;
            //--------------Validate Business Name-------------//
            if (string.IsNullOrEmpty(BizName.Text))
            {
                lblBizName.IsVisible = true;
                retVal = false;
            }
            else
            {
                lblBizName.IsVisible = false;
            }

            //--------------Validate Email-------------//
            if (!string.IsNullOrEmpty(BizEmail.Text))
            {
                // An email is optional: only non-empty text must match emailRegex.
                if (!Regex.IsMatch(BizEmail.Text, emailRegex, RegexOptions.IgnoreCase))
                {
                    lblBizEmail.IsVisible = true;
                    retVal = false;
                }
                else
                {
                    lblBizEmail.IsVisible = false;
                }
            }

            //--------------Validate Website-------------//
            if (!string.IsNullOrEmpty(BizWebsite.Text))
            {
                if (!IsUrlValid(BizWebsite.Text))
                {
                    lblWeb.IsVisible = true;
                    retVal = false;
                }
                else
                {
                    lblWeb.IsVisible = false;
                }
            }


            //--------------Validate Address-------------//
            if (string.IsNullOrEmpty(BizAdd.Text))
            {
                lblBizAdd.IsVisible = true;
                retVal = false;
            }
            else
            {
                lblBizAdd.IsVisible = false;
            }

            //--------------Validate Category-------------//
            if (pickerCat.SelectedIndex == 0)
            {
                // Index 0 is the inserted "All Categories" placeholder, so leaving it selected
                // counts as a missing category.
                lblBizCat.IsVisible = true;
                retVal = false;
            }
            else
            {
                lblBizCat.IsVisible = false;
            }

            //--------------Validate township-------------//
            if (pickerTownship.SelectedIndex == 0)
            {
                // As with the category, the "All Townships" placeholder at index 0 counts as
                // missing.
                lblBizTsp.IsVisible = true;
                retVal = false;
            }
            else
            {
                lblBizTsp.IsVisible = false;
            }

            //--------------Validate ContactName-------------//
            if (string.IsNullOrEmpty(ContName.Text))
            {
                lblContName.IsVisible = true;
                retVal = false;
            }
            else
            {
                lblContName.IsVisible = false;
            }

            //--------------Validate Contact Phone-------------//
            if (string.IsNullOrEmpty(ContPhNo.Text))
            {
                lblContPhNo.IsVisible = true;
                retVal = false;
            }
            else
            {
                lblContPhNo.IsVisible = false;
            }

            //--------------Validate Contact Email-------------//
            if (!string.IsNullOrEmpty(ContEmail.Text))
            {
                if (!Regex.IsMatch(ContEmail.Text, emailRegex, RegexOptions.IgnoreCase))
                {
                    lblContEmail.IsVisible = true;
                    retVal = false;

                }
                else
                {
                    lblContEmail.IsVisible = false;
                }
            }

            // The connectivity check comes last, after every field label has been set. Being
            // offline blocks the send even when all fields are valid.
            if(!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                lblMsg.Text = "No Internet Connection Available!";
                lblMsg.IsVisible = true;
                retVal = false;
            }

            // True only when no check above set retVal to false.
            return retVal;
        }
    }
}
