/*
 * Shows a paged, searchable list of businesses for one category, fetched from a repository and
 * appended to an observable collection that the list view is bound to. The constructor loads page
 * zero and hooks ItemAppearing. When the last item scrolls into view, LoadItems advances the page
 * counter and sets the loading flag, then after a timer calls BindSearchList, which appends the
 * next page and clears the flag. A search, or cancelling with an empty bar, empties the collection
 * and restarts at page zero using the bar's text. Tap handlers on row images open a dialer,
 * browser, mail client or social link built from that row's bound data.
 */
using System;
using System.Collections.ObjectModel;
using SelneRix.Repositories;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelneRix.Model;
using Plugin.Connectivity;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelneRix.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusinessListPage : ContentPage
    {
        /// <summary>
        /// Set by LoadItems and cleared by BindSearchList, so scrolling does not request another
        /// page while one is pending.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Zero-based page index passed to the repository; reset to zero whenever a new search
        /// starts.
        /// </summary>
        private int page_count = 0;
        BusinessRepository businessRepository = new BusinessRepository();
        /// <summary>
        /// Accumulates every loaded page in order and is the page's binding context, so items added
        /// here appear in the list.
        /// </summary>
        private readonly ObservableCollection<BusinessApiDTO> lstBussiness = new ObservableCollection<BusinessApiDTO>();
        string category_ID = string.Empty;

        public BusinessListPage(string categoryID, string categoryName)
        {
            InitializeComponent();
            // Comparison is case-insensitive, so "all categories" or a null or empty name gives
            // the generic title.
            if (String.IsNullOrEmpty(categoryName) || categoryName.ToUpper().Equals("ALL CATEGORIES"))
            {
                Title = "Search Result";
            }
            else
            {
                Title = categoryName;
            }

            lblMsg.IsVisible = false;

            category_ID = categoryID;

            // Not awaited, so the constructor returns before the first page arrives.
            BindSearchList(category_ID, page_count, searchBar.Text);
            BindingContext = lstBussiness;

            businessList.ItemAppearing += (sender, e) =>
            {
                // Skips while a fetch is pending, and on an empty list, where the index below
                // would be -1.
                if (isLoading == true || lstBussiness.Count == 0)
                    return;

                // Only the final item triggers paging; with 20 items loaded, that is the item at
                // index 19.
                if (e.Item == lstBussiness[lstBussiness.Count - 1])
                {
                    LoadItems();
                }
            };

            if (CrossConnectivity.Current.IsConnected)
            {
                lblMessage.IsVisible = false;
            }
            else
            {
                lblMessage.IsVisible = true;
            }

        }

        /// <summary>
        /// Fetches one page, updates the message labels and the spinner, and appends the results to
        /// the bound collection.
        /// </summary>
        private async void BindSearchList(string categoryID, int pageCount, string name)
        {
            var businesses = await businessRepository.GetBusinessAsyncApiByCategory(categoryID, pageCount, name);

            // The no-results label only applies to the first page; an empty later page just ends
            // the list. Without a connection, an alert is shown instead.
            if (businesses.Count() == 0 && pageCount == 0)
            {
                if (businessRepository.CheckConnection())
                {
                    lblMsg.IsVisible = true;
                }
                else
                {
                    lblMessage.IsVisible = false;
                    await DisplayAlert(ConnectionModel.Title, ConnectionModel.Message, ConnectionModel.Cancel);
                }
            }
            else
            {
                lblMsg.IsVisible = false;
            }

            foreach (BusinessApiDTO businessApiDTO in businesses)
            {
                // Township is overwritten so the row shows township and state joined with
                // punctuation.
                businessApiDTO.Township = businessApiDTO.Township + "၊ " + businessApiDTO.State + "။";
                lstBussiness.Add(businessApiDTO);
            }

            actLoading.IsRunning = false;

            isLoading = false;
        }


        async Task LoadItems()
        {
            page_count++;

            isLoading = true;

            actLoading.IsRunning = true;

            // Delays the fetch by two seconds and runs it once, because the callback returns
            // false.
            Device.StartTimer(TimeSpan.FromSeconds(2), () =>
            {
                BindSearchList(category_ID, page_count, searchBar.Text);

                return false;
            });
        }

        public void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            Image image = (Image)sender;
            // Dials only the first comma-separated number, with dashes removed: "09-123, 09-456"
            // becomes "09123".
            string phone = ((BusinessApiDTO)image.BindingContext).Phones.Split(',')[0].Trim();
            phone = phone.Replace("-", "");
            Device.OpenUri(new Uri(String.Format("tel:{0}", phone)));
        }

        void SearchBar_CancelButtonClick(object sender, EventArgs e)
        {
            // Reloads only when the bar is empty, restoring the unfiltered list.
            if (searchBar.Text == "")
            {
                lstBussiness.Clear();
                page_count = 0;
                BindSearchList(category_ID, page_count, searchBar.Text);
            }
        }

        void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            lstBussiness.Clear();
            page_count = 0;
            BindSearchList(category_ID, page_count, searchBar.Text);
        }

        void businessList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                // Selection is cleared so the same row can be tapped again after returning.
                var page = new BussinessDetailsPage((BusinessApiDTO)(e.SelectedItem), Title);
                ((ListView)sender).SelectedItem = null;

                Navigation.PushAsync(page);
            }
        }

        private void OnTapGestureRecognizerTappedWebsite(object sender, EventArgs e)
        {
            List<Website> websites = ((BusinessApiDTO)((Image)sender).BindingContext).Website;
            string web_URL = "";
            try
            {
                if (websites != null)
                {
                    web_URL = websites[0].URL.Trim();
                    web_URL = web_URL.Replace("https://", "").Replace("http://", "");
                    web_URL = web_URL.Split(',')[0];
                }

                Device.OpenUri(new Uri("http://" + web_URL));
            }
            catch (Exception)
            {
            }

        }

        private void OnTapGestureRecognizerTappedEmail(object sender, EventArgs e)
        {
            string emails = ((BusinessApiDTO)((Image)sender).BindingContext).Emails.Trim();
            // Only the first comma-separated address is used, with an empty subject and body.
            string email = emails.Split(',')[0];
            try
            {
                string subject = string.Empty;
                string body = string.Empty;
                Device.OpenUri(new Uri(String.Format("mailto:{0}?subject={1}&body={2}", email, subject, body)));
            }
            catch (Exception)
            {
            }
        }

        private void OnTapGestureRecognizerTappedFacebook(object sender, EventArgs e)
        {
            List<SocialProfile> socialProfiles = ((BusinessApiDTO)((Image)sender).BindingContext).SocialProfile;
            string facebookLink = "";
            try
            {
                if (socialProfiles != null)
                {
                    facebookLink = socialProfiles[0].URL.Trim();
                    facebookLink = facebookLink.Replace("https://", "").Replace("http://", "");
                    // A second pass removes any bare "https:" or "http:" left in the first
                    // segment.
                    facebookLink = facebookLink.Split(',')[0].Replace("https:", "").Replace("http:", "");
                }

                Device.OpenUri(new Uri("http://" + facebookLink));
            }
            catch (Exception)
            {
            }
        }
    }
}
