/*
 * Shows paged search results for a name, category and township, loaded through
 * BusinessRepository.GetBusinessAsyncApi into an observable collection that serves as the page's
 * binding context. When the last shown item appears, LoadItems raises the page number, and after a
 * two-second timer BindSearchList appends the next page. isLoading blocks further triggers until
 * that append finishes. Tapping an item opens its details page, and the image tap handlers open
 * the dialer, browser or mail app from the first entry of the tapped business's phone, website,
 * email or social profile data.
 */
using SelneRix.Model;
using SelneRix.Repositories;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelneRix.View
{
    public partial class SearchPage : ContentPage
    {
        /// <summary>
        /// Items are only ever appended, so earlier pages stay visible as new ones load.
        /// </summary>
        readonly ObservableCollection<BusinessApiDTO> lstBusiness = new ObservableCollection<BusinessApiDTO>();
        BusinessRepository businessRepository = new BusinessRepository();
        string name, categoryID, townshipID, strCategory;
        bool isLoading;
        /// <summary>
        /// Page index sent to the repository; LoadItems raises it by one per load.
        /// </summary>
        int page_count;

        public SearchPage(string name, int page, string category, string township, string catName)
        {
            this.name = name;
            page_count = page;
            categoryID = category;
            townshipID = township;
            strCategory = catName;
            if (catName.ToUpper().Equals("ALL CATEGORIES") || string.IsNullOrEmpty(catName))
            {
                Title = "Search Result";
            }
            else
            {
               Title = catName;
            }
            // BindSearchList is async void: it returns at its first await and appends items when
            // the request completes.
            BindSearchList();
            BindingContext = lstBusiness;
            InitializeComponent();

            businessList.ItemAppearing += async (sender, e) =>
           {
               // isLoading stops repeat triggers while a page is pending.
               if (isLoading || lstBusiness.Count == 0)
                   return;
               if (e.Item == lstBusiness[lstBusiness.Count - 1])
               {
                   await LoadItems();
               }
           };
        }

        /// <summary>
        /// Pushes a modal RootPageDetail on any selection change, without using the selected item.
        /// </summary>
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            await Navigation.PushModalAsync(new RootPageDetail());
        }

        async void BindSearchList()
        {
            var lstBizIntro = await businessRepository.GetBusinessAsyncApi(name, categoryID, townshipID, "", page_count);
            // The no-results label is shown only when page index 0 is empty; an empty later page
            // simply adds nothing.
            if ((lstBizIntro.Count() == 0) && (page_count == 0))
            {
                lblMsg.IsVisible = true;
            }
            foreach (var item in lstBizIntro)
            {
                if (item.CatNames == null)
                {
                    item.CatNames = item.CatName;
                }
                // The State and separator characters are appended to the Township text on the DTO
                // itself, before display.
                item.Township = item.Township + "၊ " + item.State + "။";

                lstBusiness.Add(item);
            }
            // After a paged load, resets the flag so the next appearance of the last item can
            // trigger another load.
            if (isLoading)
            {
                Title = "Done";
                isLoading = false;
            }
        }

        async Task LoadItems()
        {
            page_count++;
            isLoading = true;
            Title = "Loading";
            // One-shot timer: returning false stops it after the first tick, so the next page
            // loads two seconds later.
            Device.StartTimer(TimeSpan.FromSeconds(2), () =>
            {
                BindSearchList();
                return false;
            });
        }
        public void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            // Dials the first comma-separated phone with hyphens removed; for example "1-23, 4-56"
            // becomes "123".
            var phones = (((Image)sender).BindingContext as BusinessApiDTO).Phones;
            var strPhone = phones.Split(',')[0].Trim();
            strPhone = strPhone.Replace("-", "");
            Device.OpenUri(new Uri(string.Format("tel:{0}", strPhone)));
        }

        void businessList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var bizApiDTO = e.SelectedItem as BusinessApiDTO;
                var detailsPage = new BussinessDetailsPage(bizApiDTO, strCategory);
                // Clearing the selection lets the same row be tapped again.
                businessList.SelectedItem = null;
                Navigation.PushAsync(detailsPage);
            }
        }

        private void OnTapGestureRecognizerTappedWebsite(object sender, EventArgs e)
        {
            var website = (((Image)sender).BindingContext as BusinessApiDTO).Website;
            var strWebsite = "";
            try
            {
                if (website != null)
                {
                    // Takes the first website entry's URL and strips the scheme prefixes and
                    // anything after the first comma, then opens it over http. Errors, including a
                    // missing website, are swallowed.
                    strWebsite = website[0].URL.Trim();
                    strWebsite = strWebsite.Replace("https://", "").Replace("http://", "");
                    strWebsite = strWebsite.Split(',')[0].Replace("https:", "").Replace("http:", "");
                }
                Device.OpenUri(new Uri("http://" + strWebsite));
            }
            catch (Exception ex)
            {
            }
        }

        private void OnTapGestureRecognizerTappedEmail(object sender, EventArgs e)
        {
            // Opens a mailto URI for the first comma-separated address, with an empty subject and
            // body.
            var email = (((Image)sender).BindingContext as BusinessApiDTO).Emails.Trim();
            email = email.Split(',')[0];
            try
            {
                string subject = string.Empty;
                string body = string.Empty;
                Device.OpenUri(new Uri(string.Format("mailto:{0}?subject={1}&body={2}", email, subject, body)));
            }
            catch (Exception ex)
            {
            }
        }

        private void OnTapGestureRecognizerTappedFacebook(object sender, EventArgs e)
        {
            var facebook = (((Image)sender).BindingContext as BusinessApiDTO).SocialProfile;
            var strFacebook = "";
            try
            {
                if (facebook != null)
                {
                    // Same as the website handler, but without the second scheme strip after the
                    // comma split.
                    strFacebook = facebook[0].URL.Trim();
                    strFacebook = strFacebook.Replace("https://", "").Replace("http://", "");
                    strFacebook = strFacebook.Split(',')[0];
                }
                Device.OpenUri(new Uri("http://" + strFacebook));
            }
            catch (Exception ex)
            {
            }
        }
    }
}
