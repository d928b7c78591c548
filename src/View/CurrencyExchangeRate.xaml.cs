/*
 * Shows a list of exchange rates. On creation the page checks connectivity through the repository.
 * If online, it fetches the latest rates, maps twelve fixed currencies to image, code, description
 * and rate entries, and binds them to the list view. If offline, it shows an alert and pops back
 * to the previous page.
 */
using SelneRix.Model;
using SelneRix.Repositories;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelneRix.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CurrencyExchangeRate : ContentPage
    {
        /// <summary>
        /// A new collection replaces this on each successful load rather than being updated item by
        /// item.
        /// </summary>
        public ObservableCollection<ExchangeRate> Items { get; set; }
        ExchangeRateRepository eXRateRepository = new ExchangeRateRepository();
        public CurrencyExchangeRate()
        {
            InitializeComponent();
            Title = "Currency Exchange Rate";
            // Runs without being awaited, so the constructor returns before the rates arrive and
            // the list fills later.
            GetAndBind_CXR();
        }

        /// <summary>
        /// Returning true marks the back press as handled, so only this un-awaited PopAsync runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Navigation.PopAsync();
            return true;
        }

        public async void GetAndBind_CXR()
        {
            if (eXRateRepository.CheckConnection())
            {
                Rate r = (await eXRateRepository.GetLatestCER_FromAPI()).rates;

                // Only KRW is rescaled: its rate is turned into a decimal via its string form,
                // divided by 100 and stringified again, so "1250" becomes "12.5".
                Items = new ObservableCollection<ExchangeRate>
            {
                new ExchangeRate{Img="USD.png",Code ="USD",Desc="United State Dollar", Rate = r.USD},
                new ExchangeRate{Img="SGD.png",Code="SGD",Desc="Singapore Dollar", Rate=r.SGD},
                new ExchangeRate{Img="EUR.png",Code="EUR",Desc="Euro", Rate= r.EUR},
                new ExchangeRate{Img="GBP.png",Code="GBP",Desc="Pound Sterling", Rate= r.GBP},
                new ExchangeRate{Img="JPY.png",Code="JPY",Desc="Japanese Yen", Rate=r.JPY},
                new ExchangeRate{Img="CNY.png",Code="CNY",Desc="Chinese Yuan", Rate= r.CNY},
                new ExchangeRate{Img="AUD.png",Code="AUD",Desc="Australian Dollar", Rate= r.AUD},
                new ExchangeRate{Img="THB.png",Code="THB",Desc="Thai Bath", Rate= r.THB},
                new ExchangeRate{Img="MYR.png",Code="MYR",Desc="Malaysian Ringgit", Rate=r.MYR},
                new ExchangeRate{Img="KRW.png",Code="KRW",Desc="Korean Won", Rate= ((Convert.ToDecimal( r.KRW.ToString()))/100).ToString()},
                new ExchangeRate{Img="HKD.png",Code="HKD",Desc="Hong Kong Dollar", Rate= r.HKD},
                 new ExchangeRate{Img="INR.png",Code="INR",Desc="Indian Rupee", Rate= r.INR}
            };

                MyListView.ItemsSource = Items;
            }
            else
            {
                // Navigation back waits until the user dismisses the alert.
                await DisplayAlert(ConnectionModel.Title, ConnectionModel.Message, ConnectionModel.Cancel);
                goToHomePage();
            }
        }
        void goToHomePage()
        {
            Navigation.PopAsync();
        }
    }
}
