/*
 * Fills the side menu's list with four entries, each pairing a title with a page type, and hands
 * that XAML-declared list to other code through the public ListView field.
 */
using SelneRix.View;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelneRix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPageMaster : ContentPage
    {
        public ListView ListView;

        public RootPageMaster()
        {
            InitializeComponent();
            // MenuItemsListView is created by InitializeComponent from the XAML, so this
            // assignment must come after that call.
            MenuItemsListView.ItemsSource = new List<RootPageMenuItem>
            {
                new RootPageMenuItem { Title = "Add Listing", TargetType = typeof(BusinessInfo) },
                new RootPageMenuItem { Title = "Currency Exchange Rate", TargetType = typeof(CurrencyExchangeRate) },
                new RootPageMenuItem { Title = "About Us", TargetType = typeof(AboutUs) },
                new RootPageMenuItem { Title = "Contact Us", TargetType = typeof(ContactUs) }
            };
            ListView = MenuItemsListView;
        }
    }
}
