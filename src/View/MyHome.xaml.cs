/*
 * Drives a home page that lists businesses. On construction it fills the category and township
 * pickers from repositories, compares the installed app version with a server version, starts a
 * business refresh through an API, and wires taps on the category and township entries to
 * selection pages. Filter state lives in cat_selected, township_selected and selected_cat_name;
 * the picker handlers write it, and OnAppearing overwrites it from the static CategoryPopupModel
 * and TownshipPopupModel values each time the page appears. The search button and the fixed
 * category tiles open result pages only when a connection is reported; otherwise they show the
 * shared connection alert.
 */
using SelneRix.Repositories;
using Plugin.Connectivity;
using SelneRix.Model;
using SelneRix.Contracts;
using SelneRix.View;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using System;

namespace SelneRix
{
    public partial class MyHome : ContentPage
    {
        int timeInterval = 3000;
        DateTime lastDateTime = DateTime.Now;

        /// <summary>
        /// Category filter handed to SearchPage: null after the All entry is picked, empty when
        /// OnAppearing finds no popup selection, otherwise a category ID.
        /// </summary>
        string cat_selected;
        string name_searched;
        string township_selected;
        BizAdsNewRespository vBizAdsNewRespository = new BizAdsNewRespository();
        CategoryRepository catRepository = new CategoryRepository();
        TownshipRepository townshipRepository = new TownshipRepository();
        /// <summary>
        /// Display name of the chosen category, forwarded to SearchPage together with the ID.
        /// </summary>
        string selected_cat_name;

        public MyHome()
        {
            InitializeComponent();
            // These three async void calls return at their first await, so the constructor goes on
            // wiring gestures while the pickers, the version check and the ad refresh finish
            // later.
            BindPicker();

            CheckVersion();

            CheckUpdatedAds(); 
            


            // Tapping an entry opens a selection page instead of letting the user type;
            // OnAppearing reads the chosen values when this page shows again.
            catEntry.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(catEntry_Focused)
            });
            tspEntry.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(tspEntry_Focused)
            });

            // The Free Listing button's visibility follows connectivity at construction;
            // CheckVersion sets it again once it runs.
            if (CrossConnectivity.Current.IsConnected)
            {
                btnFreeListing.IsVisible = true;

            }

        }

        /// <summary>
        /// Fire-and-forget refresh of business data through the repository's API call; nothing on
        /// this page waits on the result.
        /// </summary>
        private async void CheckUpdatedAds()
        {
            BizAdsNewRespository vBizAdsNewRepository = new BizAdsNewRespository();
            await vBizAdsNewRepository.UpdateBusinessByAPI();

        }

        /// <summary>
        /// Online, fetches the server version and asks the user to update when it differs from the
        /// installed one; offline, it only hides the Free Listing button.
        /// </summary>
        private async void CheckVersion()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                btnFreeListing.IsVisible = true;

                VersionRepository vVersionRepository = new VersionRepository();
                MDVersion vVersionModel = await vVersionRepository.GetVersion();

                var appVersion = DependencyService.Get<IAppVersionProvider>();
                string appUrl = "";

                // Picks the store page to open if the user accepts an update; platforms other than
                // iOS and Android fall back to a web page.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        appUrl = "https://itunes.apple.com/us/app/biz-finder/id0000000000?mt=8";
                        break;
                    case Device.Android:
                        appUrl = "https://play.google.com/store/apps/details?id=com.example.bizfinder";
                        break;
                    default:
                        appUrl = "http://www.bizfinder.example/en/mobile-app.html";
                        break;
                }

                // The prompt needs both versions to be non-empty; an empty server or local version
                // skips the comparison.
                if (vVersionModel.Version != null && vVersionModel.Version != "")
                {
                    if (appVersion.AppVersion != null && appVersion.AppVersion != "")
                    {
                        // Any difference triggers the prompt, not only a newer server version:
                        // after trimming and upper-casing, "1.2.0 " matches "1.2.0", but a server
                        // "1.1.0" against a local "1.2.0" still prompts.
                        if (appVersion.AppVersion.ToUpper().Trim() != vVersionModel.Version.ToUpper().Trim())
                        {
                            // The alert is posted to the main thread so the UI work runs there
                            // regardless of where the awaited network call resumed.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                var answer = await Application.Current.MainPage.DisplayAlert("New Version Available !", "Update your current version ?", "Update", "Cancel");
                                if (answer)
                                {
                                    // On accept, the store page opens and this page is popped from
                                    // the navigation stack.
                                    OnBackButtonPressed();
                                    Device.OpenUri(new Uri(appUrl));
                                    await Navigation.PopAsync();
                                }
                            });
                        }
                    }
                }
            }
            else
            {
                btnFreeListing.IsVisible = false;
            }
        }


        async void BindPicker()
        {
            IEnumerable<Categories> cList = await catRepository.GetAllCategoryAsync();
            pickerCat.ItemsSource = cList.ToList();

            // Copying into a new list and inserting a synthetic entry with ID "0" at index 0
            // shifts the real categories to index 1 onward. This is why the selection handlers
            // treat index 0 as All.
            List<Categories> search_cat = new List<Categories>(cList);
            search_cat.Insert(0, new Categories { Category_ID = "0", Name = "လုပ္ငန္း အမ်ိဳးအစား အားလံုး[All Categories]", Name_Myanmar = "", Name_Myanmar3 = "" });
            pickerCat.ItemsSource = search_cat;
            // Starting at index 0 shows the All entry by default.
            pickerCat.SelectedIndex = 0;

            IEnumerable<Townships> tList = await townshipRepository.GetAllTownshipAsync();

            List<Townships> search_t = new List<Townships>(tList);
            search_t.Insert(0, new Townships { Township_ID = "0", Name = "ျမိဳ႔နယ္ အားလံုး[All Townships]", Name_Myanmar = "", Name_Myanmar3 = "" });
            pickerTownship.ItemsSource = search_t;
            pickerTownship.SelectedIndex = 0;

        }

        /// <summary>
        /// Maps the township picker choice to township_selected: the All entry at index 0 becomes
        /// null, and any other entry becomes its Township_ID.
        /// </summary>
        private void pickerTownship_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            int selectedIndex = picker.SelectedIndex;
            // An index of -1 means nothing is selected, which leaves the previous filter
            // unchanged.
            if (selectedIndex != -1)
            {
                var township = (Townships)picker.SelectedItem;
                if(selectedIndex == 0)
                {
                    this.township_selected = null;

                }
                else
                {
                    this.township_selected = township.Township_ID;
                }
            }
        }

        /// <summary>
        /// Same mapping as the township handler, and it also records the category's display name.
        /// </summary>
        private void pickerCat_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            int selectedIndex = picker.SelectedIndex;
            if (selectedIndex != -1)
            {
                var category = (Categories)picker.SelectedItem; 
                if(selectedIndex == 0)
                {
                    this.cat_selected = null;
                }
                else
                {
                    this.cat_selected = category.Category_ID;

                }
                // The name is stored even for index 0, so selected_cat_name then holds the All
                // label.
                this.selected_cat_name = category.Name;
            }
        }
       
        /// <summary>
        /// Setting the index to -1 makes pickerCat_SelectedIndexChanged skip its update, so
        /// cat_selected keeps its last value.
        /// </summary>
        private void pickerCat_Cancel(object sender, System.EventArgs e)
        {
            var picker = (Picker)sender;
            picker.SelectedIndex = -1;

        }

        /// <summary>
        /// Runs on first display and whenever this page returns to the top of the stack, so values
        /// from the selection pages replace any picker choice. An empty ID resets the filter to an
        /// empty string and restores the All label on the entry.
        /// </summary>
        protected override void OnAppearing()
        {
            if (CategoryPopupModel.selectedCategoryID != "")
            {
                cat_selected = CategoryPopupModel.selectedCategoryID;
                selected_cat_name = CategoryPopupModel.selectedCategoryName;
                catEntry.Text = CategoryPopupModel.selectedCategoryName;
            }
            else
            {
                cat_selected = "";
                selected_cat_name = "";
                catEntry.Text = "လုပ္ငန္း အမ်ိဳးအစား အားလံုး[All Categories]";
            }
            if (TownshipPopupModel.selectedTownshipID != "")
            {
                township_selected = TownshipPopupModel.selectedTownshipID;
                tspEntry.Text = TownshipPopupModel.selectedTownshipName;
            }
            else
            {
                township_selected = "";
                tspEntry.Text = "ျမိဳ႔နယ္ အားလံုး[All Townships]";
            }
     
        }

        /// <summary>
        /// Opens the BusinessInfo page only when online.
        /// </summary>
        void FreeListing_FreeListingPressed(System.Object sender, System.EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var freeListing = new BusinessInfo();
                Navigation.PushAsync(freeListing);
            }
            else
            {
                DisplayAlert(ConnectionModel.Title, ConnectionModel.Message, ConnectionModel.Cancel);
            }
        }

        /// <summary>
        /// Reads the search text at the moment of the press and passes it, with the current filters
        /// and category name, to SearchPage along with the literal 0.
        /// </summary>
        void SearchBar_SearchButtonPressed(object sender, System.EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                name_searched = searchBar.Text;
                var searchList = new SearchPage(name_searched, 0, cat_selected, township_selected, selected_cat_name);
                Navigation.PushAsync(searchList);
            }
            else
            {
                DisplayAlert(ConnectionModel.Title, ConnectionModel.Message, ConnectionModel.Cancel);
            }
        }

        /// <summary>
        /// Each tile handler pushes BusinessListPage with a fixed category ID and its display
        /// title; when offline it shows the ConnectionModel alert instead.
        /// </summary>
        void OnTapFashion(object sender, System.EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var businessList = new BusinessListPage("c1ea4f1b-3fe8-43f2-b697-dc17582399d3", "ဖက္ရွင္");
                Navigation.PushAsync(businessList);
            }
            else
            {
                DisplayAlert(ConnectionModel.Title, ConnectionModel.Message, ConnectionModel.Cancel);
            }

        }

        void OnTapBeauty(object sender, System.EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var businessList = new BusinessListPage("5295f581-115b-44c6-85d8-26c0da5e4e45", "အလွျပင္ဆိုင္မ်ား");
                Navigation.PushAsync(businessList);
            }
            else
            {
                DisplayAlert(ConnectionModel.Title, ConnectionModel.Message, ConnectionModel.Cancel);
            }
        }

        void OnTapHotel(object sender, System.EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var businessList = new BusinessListPage("89428f54-8d4b-4b97-b2d9-add7e0f3a991", "ဟိုတယ္မ်ား");
                Navigation.PushAsync(businessList);
            }
            else
            {
                DisplayAlert(ConnectionModel.Title, ConnectionModel.Message, ConnectionModel.Cancel);
            }
        }

        void OnTapExport(object sender, System.EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var businessList = new BusinessListPage("f89081ea-6ecb-46a1-a90a-63a7570e3595", "ထုတ္ကုန္၊ သြင္းကုန္ လုပ္ငန္းမ်ား");
                Navigation.PushAsync(businessList);
            }
            else
            {
                DisplayAlert(ConnectionModel.Title, ConnectionModel.Message, ConnectionModel.Cancel);
            }

        }

        void OnTapConstruction(object sender, System.EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var businessList = new BusinessListPage("ca9381c7-0379-4a72-80df-270287954164", "ေဆာက္လုပ္ေရး လုပ္ငန္းမ်ား");
                Navigation.PushAsync(businessList);
            }
            else
            {
                DisplayAlert(ConnectionModel.Title, ConnectionModel.Message, ConnectionModel.Cancel);
            }

        }

        /// <summary>
        /// Follows the same pattern as the other tiles, with its own fixed category ID and title.
        /// </summary>
        void OnTapCarServicing(object sender, System.EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var businessList = new BusinessListPage("a043fef2-d70d-45a7-86eb-e9ba08158b34", "ကားေရေဆး ဆီထိုး လုပ္ငန္း");
                Navigation.PushAsync(businessList);
            }
            else
            {
                DisplayAlert(ConnectionModel.Title, ConnectionModel.Message, ConnectionModel.Cancel);
            }
        }

        /// <summary>
        /// Invoked by the tap gesture attached to catEntry in the constructor; when this page shows
        /// again, OnAppearing reads CategoryPopupModel.
        /// </summary>
        void catEntry_Focused()
        {          
            if (CrossConnectivity.Current.IsConnected)
            {
                var categoriesList = new CategoriesList();
                Navigation.PushAsync(categoriesList);
            }
            else
            {
                DisplayAlert(ConnectionModel.Title, ConnectionModel.Message, ConnectionModel.Cancel);
            }

        }

        /// <summary>
        /// Invoked by the tap gesture on tspEntry; when this page shows again, OnAppearing reads
        /// TownshipPopupModel.
        /// </summary>
        void tspEntry_Focused()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var townshipsList = new TownshipsList();
                Navigation.PushAsync(townshipsList);
            }
            else
            {
                DisplayAlert(ConnectionModel.Title, ConnectionModel.Message, ConnectionModel.Cancel);
            }

        }

    }

}
