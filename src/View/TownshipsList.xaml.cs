/*
 * Township picker page that lists townships from the repository, with a synthetic entry with ID
 * "0" placed on top, and filters the list as the search bar text changes. Picking a row writes its
 * ID and MyanmarEnglish name into static fields on TownshipPopupModel and then pops the page. The
 * caller reads the choice from those fields after returning.
 */
namespace SelneRix.View
{
    using SelneRix.Model;
    using SelneRix.Repositories;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TownshipsList : ContentPage
    {
        private TownshipRepository tspRepository = new TownshipRepository();

        public TownshipsList()
        {
            this.InitializeComponent();
            this.BindTownshipList();
        }

        private async void BindTownshipList()
        {
            // An empty filter loads every township, and the synthetic entry is inserted at index 0
            // so it heads the unfiltered list.
            List<Township> collection = (await this.tspRepository.GetAllTownshipsAsyncApi("")).ToList();
            collection.Insert(0, new Township { Township_ID = "0", Name = "ၿမိဳ႔နယ္ အားလံုး", Name_Myanmar = "All Townships", Name_Myanmar3 = "" });
            this.townshipList.ItemsSource = collection;
        }

        private async void searchTownship_TextChanged(object sender, TextChangedEventArgs e)
        {
            List<Township> collection = (from t in await this.tspRepository.GetAllTownshipsAsyncApi(e.NewTextValue) orderby t.Name_Myanmar select t).ToList();
            // Results whose filter no longer matches the search bar come from an older keystroke
            // and are dropped, so a slow reply cannot overwrite a newer list.
            if (e.NewTextValue != this.searchBar.Text) return;
            // The synthetic entry returns when the text is cleared or begins with "al" in any
            // case, e.g. "ALL" or "Alo".
            if (e.NewTextValue.StartsWith("al", StringComparison.OrdinalIgnoreCase) || (e.NewTextValue.Length == 0))
            {
                collection.Insert(0, new Township { Township_ID = "0", Name = "ၿမိဳ႔နယ္ အားလံုး", Name_Myanmar = "All Townships", Name_Myanmar3 = "" });
            }
            this.townshipList.ItemsSource = collection;
        }

        protected override void OnAppearing()
        {
            this.searchBar.Focus();
            // The full list is rebound every time the page appears, not only at construction.
            this.BindTownshipList();
        }

        private void townshipList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                // The null check skips the event raised when the selection is cleared.
                TownshipPopupModel.selectedTownshipID = ((Township) e.SelectedItem).Township_ID.ToString();
                TownshipPopupModel.selectedTownshipName = ((Township) e.SelectedItem).MyanmarEnglish;
                base.Navigation.PopAsync();
            }
        }
    }
}
