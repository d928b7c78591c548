/*
 * Loads and lists events of the given type for today's date. The constructor sets a capitalized
 * title and starts the load without awaiting it. It then binds the page to an observable
 * collection that the load fills, so the view updates as each entry is added. When offline,
 * nothing is loaded.
 */
using SelneRix.Repositories;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelneRix.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTelbeniaListPage : ContentPage
    {
        MyTelbeniaRepository myTelbeniaRepository = new MyTelbeniaRepository();
        readonly System.Collections.ObjectModel.ObservableCollection<Model.MyTelbeniaEvent> lstMyTelbenia
            = new System.Collections.ObjectModel.ObservableCollection<Model.MyTelbeniaEvent>();


        public MyTelbeniaListPage (string eventType)
		{
			InitializeComponent ();

            // Capitalizes only the first letter, so "concerts" becomes "Concerts"; an empty
            // eventType throws here.
            Title = char.ToUpper(eventType[0]).ToString() + eventType.Substring(1);
            BindSearchList(eventType);
            this.BindingContext = lstMyTelbenia;
        }
        private async void BindSearchList(string eventType)
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // Month and day are not zero-padded, so March 5 gives "year-3-5".
                var result = await myTelbeniaRepository.GetAll(eventType, DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day);

                if (result.Count() == 0)
                {
                    await DisplayAlert(char.ToUpper(eventType[0]).ToString() + eventType.Substring(1), "Currently, there is no " + eventType + ".\n Please check back later.", "OK");
                    // Closes the page after the alert, because there is nothing to show.
                    await Navigation.PopAsync();
                }
                else
                {
                    foreach (var item in result)
                    {

                        // Turns the stored file name into a full image address.
                        item.image = "http://www.cityguide.example/components/com_rseventspro/assets/images/events/" + item.image;
                        // Overwrites start_date with a display range built from both dates;
                        // Convert.ToDateTime throws on text it cannot parse.
                        item.start_date = "From " + Convert.ToDateTime(item.start_date).ToString("MMMM dd, yyyy hh:mm tt") + " until " + Convert.ToDateTime(item.end_date).ToString("MMMM dd, yyyy hh:mm tt");
                        lstMyTelbenia.Add(item);
                    }
                }
            }
        }
    }
}
