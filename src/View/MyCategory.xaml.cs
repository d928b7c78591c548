/*
 * Shows a searchable list of categories fetched from a repository and opens a business list for a
 * chosen category. The constructor and every appearance load the full list, and typing in the
 * search bar reloads it with the typed text. Each fetch or navigation first checks connectivity
 * and shows an alert instead when offline.
 */
using SelneRix.Model;
using SelneRix.Repositories;
using Plugin.Connectivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

/*
 * MyCategory displays the list of Categories
 */

namespace SelneRix.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyCategory : ContentPage
    {
        CategoryRepository catRepository = new CategoryRepository();

        public MyCategory()
        {
            InitializeComponent();
            BindCategoryList();
        }
        protected override void OnAppearing() //override
        {
            BindCategoryList();
        }      

        // event-handler for text-change in the search
        async void searchCategory_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {          
                IEnumerable<Category> filteredList = await catRepository.GetAllCategoryAsyncApi(e.NewTextValue);
                // Results for an earlier keystroke can arrive after a later one, so results whose
                // text no longer matches the search bar are dropped. For example, results for "ab"
                // that arrive after "abc" was typed are discarded.
                if (e.NewTextValue != searchBar.Text) return;

                categoryList.ItemsSource = filteredList;
            }
            else
            {
                await DisplayAlert(ConnectionModel.Title, ConnectionModel.Message, ConnectionModel.Cancel);
            }
        }

        // populate the category list with all categories
        async void BindCategoryList()
        {
            // Clearing first keeps stale items from showing while the fetch runs or when the
            // device is offline.
            categoryList.ItemsSource = null;

            if (CrossConnectivity.Current.IsConnected)
            {
                // An empty term requests the unfiltered list through the same call the search
                // uses.
                IEnumerable<Category> filteredList = await catRepository.GetAllCategoryAsyncApi("");

                categoryList.ItemsSource = filteredList;
            }
            else
            {
                await DisplayAlert(ConnectionModel.Title, ConnectionModel.Message, ConnectionModel.Cancel);
            }
        }

        // handle category list item selection
        void categoryList_ItemSelected(object sender, SelectedItemChangedEventArgs e)      
        {
            // Setting SelectedItem to null below raises this handler again with no item, which the
            // null check ignores.
            Category selectedCategory = e.SelectedItem as Category;
            if (selectedCategory != null)
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // navigate to BusinessList page filtered by the category
                     BusinessListPage busiListPage = new BusinessListPage(
                        selectedCategory.Category_ID.ToString(),selectedCategory.MyanmarEnglish);
                    ((ListView)sender).SelectedItem = null;
                    // The selection was cleared beforehand so tapping the same category again
                    // still raises the event.
                    Navigation.PushAsync(busiListPage);
                }
                else
                {
                    DisplayAlert(ConnectionModel.Title, ConnectionModel.Message, ConnectionModel.Cancel);
                }
            }
        }
    }
}
