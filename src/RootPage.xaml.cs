/*
 * Sets up the app's master-detail shell, where choosing an item in the master pane's menu list
 * opens a page, and the detail pane starts on a home page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelneRix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPage : MasterDetailPage
    {
        public RootPage()
        {
            
            InitializeComponent();
            // Subscribed after InitializeComponent, because the XAML-declared MasterPage is only
            // available once the markup has loaded.
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
            this.Title = "မႏၲေလး လမ္းညႊန္";

            HomePage homepage = new HomePage();            
            this.Detail = homepage;
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as RootPageMenuItem;
            // Setting SelectedItem to null below raises this event again with a null item, and
            // that event is ignored here.
            if (item == null)
                return;

            

            if (item != null)
            {
                // Each selection creates a new page from the item's TargetType, which needs a
                // parameterless constructor. Clearing the selection lets the same item be picked
                // again, and hiding the master reveals the pushed page.
                Navigation.PushAsync((Page)Activator.CreateInstance(item.TargetType));
                MasterPage.ListView.SelectedItem = null;
                IsPresented = false;
            }
        }
    }
}
