/*
 * Menu page whose tap handlers each open the same list page, passing it a category key of events,
 * promotions or movies. Every handler checks network connectivity first. When offline, it shows an
 * alert built from the shared connection texts and does not navigate.
 */
using Plugin.Connectivity;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelneRix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTelbenia : ContentPage
    {
        public MyTelbenia()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Wired up from XAML tap gestures. The push is not awaited, so the handler returns at
        /// once.
        /// </summary>
        void OnTapEvent(object sender, EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // The key given to the constructor is the only thing that differs between the
                // three handlers.
                View.MyTelbeniaListPage lstPage = new View.MyTelbeniaListPage("events");
                Navigation.PushAsync(lstPage);
            }
            else { DisplayAlert(Model.ConnectionModel.Title, Model.ConnectionModel.Message, Model.ConnectionModel.Cancel); }
        }

        void OnTapPromo(object sender, EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                View.MyTelbeniaListPage lstPage = new View.MyTelbeniaListPage("promotions");
                Navigation.PushAsync(lstPage);
            }
            else { DisplayAlert(Model.ConnectionModel.Title, Model.ConnectionModel.Message, Model.ConnectionModel.Cancel); }
        }
        void OnTapMovies(object sender, EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                View.MyTelbeniaListPage lstPage = new View.MyTelbeniaListPage("movies");
                Navigation.PushAsync(lstPage);
            }
            else { DisplayAlert(Model.ConnectionModel.Title, Model.ConnectionModel.Message, Model.ConnectionModel.Cancel); }
        }
    }
}
