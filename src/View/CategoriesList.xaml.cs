/*
 * Lets the user pick a category from a searchable list and passes the choice back through static
 * fields on CategoryPopupModel. The constructor loads every category using an empty search term.
 * Each change of the search text reloads the list from the repository. A selection stores the ID
 * and display name, then pops the page.
 */
using SelneRix.Model;
using SelneRix.Repositories;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelneRix.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoriesList : ContentPage
    {
        CategoryRepository catRepository = new CategoryRepository();

        public CategoriesList()
        {
            InitializeComponent();
            BindCategoryList();
        }

        protected override void OnAppearing()
        {
            searchBar.Focus();
        }

        private async void searchCategory_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The repository call is awaited before the text check below, so a slower earlier
            // search can finish after a later one.
            var lstData = (await catRepository.GetAllCategoryAsyncApi(e.NewTextValue)).ToList();
            // Discards the result if the search bar text has changed since this request began, so
            // only the latest query fills the list.
            if (e.NewTextValue != searchBar.Text) return;
            // The synthetic "0" entry is prepended when the query is empty or begins with "al" in
            // any case, e.g. "AL" or "alpha".
            if (e.NewTextValue.StartsWith("al", StringComparison.OrdinalIgnoreCase) || e.NewTextValue.Length == 0)
            {
                lstData.Insert(0, new Model.Category { Category_ID = "0", Name = "လုပ္ငန္း အမ်ိဳးအစား အားလံုး", Name_Myanmar = "All Categories", Name_Myanmar3 = "" });
            }
            categoryList.ItemsSource = lstData;
        }
        private async void BindCategoryList()
        {
            var lstData = (await catRepository.GetAllCategoryAsyncApi("")).ToList();
            lstData.Insert(0, new Model.Category { Category_ID = "0", Name = "လုပ္ငန္း အမ်ိဳးအစား အားလံုး", Name_Myanmar = "All Categories", Name_Myanmar3 = "" });
            categoryList.ItemsSource = lstData;
        }

        private void categoryList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                // Both values are set before PopAsync, so they are in place once this page is
                // removed.
                CategoryPopupModel.selectedCategoryID = ((Model.Category)e.SelectedItem).Category_ID.ToString();
                CategoryPopupModel.selectedCategoryName = ((Model.Category)e.SelectedItem).MyanmarEnglish;

                Navigation.PopAsync();
            }
        }
    }
}
