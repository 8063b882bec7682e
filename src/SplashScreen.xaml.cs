/*
 * Shows a splash page that waits three seconds, prepares the forex-rate screen state, and then
 * replaces the app's main page with a navigation page wrapping MainPage. It builds the disclaimer
 * HTML, starts a location lookup, and loads or seeds the selected currencies before choosing where
 * rates come from. Offline, rates are read from the local database and narrowed to the selected
 * currencies; online, MethodUtil.GetRates is awaited instead. Results are left in StaticVariables
 * and BindingClass.ForexRatesScreenVM for later pages to read.
 */
using QuanoVio.Utilities;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashScreen : ContentPage
    {
        public SplashScreen()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await Task.Delay(3000);
            AddForexRatesDisclaimertext();
            // GetCurrentLocation is async void and cannot be awaited, so the position may be set
            // after navigation has already happened, or not at all.
            GetCurrentLocation();
            // Awaited before the offline branch because the join below filters against
            // LstSelectedForexITems, which this call fills.
            await AddSelectedForexRates();
            if (!CheckConnectivity())
            {
                // Offline path: cached rows from the local database stand in for live rates.
                var ForexRates = await App.Database.GetForexRatesDBModalsAsync();

                if (ForexRates.Count > 0)
                {
                    if (ForexRates != null)
                    {
                        // "TRY" gets the icon "TRYC" with no extension; other codes get code plus
                        // ".png", e.g. "USD.png". "Buying Rate" lists the low, so a low of 3.6725
                        // shows as "3.67".
                        var DBForexValue = ForexRates.Select(x => new ForexItem
                        {
                            Name = x.currency_name,
                            Title = x.currency_code,
                            IconSource = x.currency_code == "TRY" ? "TRYC" : x.currency_code + ".png",
                            Rate = string.Format("{0:0.00}", x.low)
                        }).ToList();

                        StaticVariables.LstRates = ForexRates.Select(x => new Modals.Rate()
                        {
                            Currency_code = x.currency_code,
                            Currency_name = x.currency_name,
                            High = x.high.ToString(),
                            Low = x.low.ToString()
                        }).ToList();

                        // Inner join on code: only database items whose Title matches a selected
                        // Title survive, in database order. A selected code with no matching row
                        // contributes nothing, and a code selected twice appears twice.
                        var ForexItems = DBForexValue.Join(StaticVariables.LstSelectedForexITems, x => x.Title, y => y.Title, (x, y) => x).ToList();
                        BindingClass.ForexRatesScreenVM.ForexItems = ForexItems;
                    }
                    // The last-updated time is taken from the first cached row only.
                    BindingClass.ForexRatesScreenVM.DateTimeLastUpdated = ForexRates.FirstOrDefault().date_time;
                    StaticVariables.TimmerValue = 60;
                }
                else
                {
                    // Reached when there is no connection and no cached rates; after the alert,
                    // navigation below still runs with empty rate data.
                    await DisplayAlert("Alert!", "No internet connection.", "Ok");
                }
            }
            else
            {
                await MethodUtil.GetRates();
            }

            // Every path ends here, so the splash page always replaces itself, whether rates were
            // loaded or not.
            Application.Current.MainPage = new NavigationPage(new MainPage())
            {
                BarBackgroundColor = Color.FromHex("#ff054ca1"),
                BackgroundColor = Color.White,
                BarTextColor = Color.White
            };
        }
        /// <summary>
        /// The disclaimer is wrapped in a full HTML page with a viewport meta tag and a yellow
        /// background so the web view shows it as a small justified block.
        /// </summary>
        private void AddForexRatesDisclaimertext()
        {
            string HTMLData = "<html><head><meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'></head><body style='text-align:justify;background-color: #FEE63E;font-family: sans-serif;'>" + "<label style='font-size: 12px;'>Disclaimer:</label>" + string.Format("<p style='margin: 0px;font-size: 10px;'>{0}</p>", "The exchange rates shown are indicative only. Exchange rates can fluctuate through the day. We recommend that you contact our nearest branch for the prevailing rates.") + "</body></html>";
            var HtmlSource = new HtmlWebViewSource { Html = HTMLData };
            BindingClass.ForexRatesScreenVM.Disclaimertext = HtmlSource;
        }
        private async Task AddSelectedForexRates()
        {
            BindingClass.ForexRatesScreenVM.CurrencyType = "Buying Rate";
            // An empty stored selection is treated as a first run: five default codes are used and
            // saved, so later launches read them back from the database.
            if ((await App.Database.GetForexRatesItemAsync()).Count < 1)
            {
                var DefaultItems = new List<ForexItem>
                    {
                        new ForexItem {Title="USD"},
                        new ForexItem {Title="GBP"},
                        new ForexItem {Title="UAE"},
                         new ForexItem {Title="KWD"},
                          new ForexItem {Title="SAR"}
                    };
                StaticVariables.LstSelectedForexITems = DefaultItems;
                await App.Database.BulkSaveForexRatesItem(DefaultItems);
            }
            else
                StaticVariables.LstSelectedForexITems = await App.Database.GetForexRatesItemAsync();
        }
        private bool CheckConnectivity()
        {
            if (CrossConnectivity.Current.IsConnected)
                return true;
            else
                return false;
        }
        private async void GetCurrentLocation()
        {
            try
            {
                var IsAllowed = await MethodUtil.CheckforLocationPermissions();
                if (IsAllowed)
                {
                    var Location = await Geolocation.GetLocationAsync();
                    // A latitude of exactly 0 is treated as no fix. Every exception below is
                    // swallowed, so any failure leaves CurrentPosition as it was.
                    if (Location != null && Location.Latitude != 0)
                    {
                        StaticVariables.CurrentPosition = Location;
                    }
                }
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (FeatureNotEnabledException)
            {
            }
            catch (PermissionException)
            {
            }
            catch (Exception)
            {
            }

        }
    }
}
