/*
 * Lists the source URLs of the given photos in a ListView and shows an alert when an item is
 * tapped.
 */
using SelneRix.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelneRix.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageListView : ContentPage
    {
        public ObservableCollection<ImageUri> Items { get; set; }

        public ImageListView(List<Photo> lst)
        {
            InitializeComponent();
            bindPhotos(lst);
            // Items is created inside bindPhotos, so that call must come first or ItemsSource
            // would be null.
            MyListView.ItemsSource = Items;
        }

        private void bindPhotos(List<Photo> lst)
        {
            Items = new ObservableCollection<ImageUri>();
            // A null list leaves Items empty rather than null.
            if (lst != null)
            {
                foreach (var p in lst)
                {
                    Items.Add(new ImageUri { uri = p.src });
                }
            }
        }
        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            // Because the alert is awaited, the selection is cleared only after the user dismisses
            // it.
            await DisplayAlert("Item Tapped", "An item was tapped.", "OK");

            //Deselect Item
            ((ListView)sender).SelectedItem = null;
        }
    }
}
