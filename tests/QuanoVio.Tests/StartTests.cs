/*
 * Checks what the first screen lists on start, how the rate countdown reloads, and how stored
 * rates are used when the app is offline or the feed has no prices. Each test begins with Start,
 * except the one that must begin offline with nothing stored, which starts the host directly. The
 * last test covers the exit prompt that back raises on the first screen.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Plugin.Connectivity;
using QuanoVio.Utilities;
using Xunit;

namespace QuanoVio.Tests
{
    public class StartTests : AppTest
    {
        /// <summary>
        /// A rate feed whose only currency, USD, has zero high and low.
        /// </summary>
        const string NoPrices = "{\"RootObject\":{\"Code\":200,\"Data\":{\"Date_time\":\"14-Dec-2026 09:00 AM\",\"Rates\":[{\"Currency_code\":\"USD\",\"Currency_name\":\"US Dollar\",\"High\":\"0\",\"Low\":\"0\"}]}}}";

        [Fact]
        public void StartShowsTheDefaultCurrenciesWithTheirBuyingRatesAndStoresTheFirstLoad()
        {
            Start();
            See("Buying Rate");
            // Five currencies with their buying rates, the update time, and a countdown under a
            // minute.
            foreach (var rate in new[] { "USD", "279.80", "GBP", "372.90", "UAE", "76.10", "KWD", "908.00", "SAR", "74.40", "Last Updated:", "00:5" })
                See(rate);
            DontSee("EUR");
            See("Add/Remove Currencies");
            See("Disclaimer");
            // At zero the countdown loads the rates again, which starts it from 60.
            OnMain(() => QuanoVio.Utilities.StaticVariables.TimmerValue = 2);
            See("00:00");
            See("00:59");
            // A feed with no real prices (USD at 0) brings back the stored rates, PKR among them once.
            var feed = new HttpListener { Prefixes = { "http://" + ServerFixture.Ip + ":5082/" } };
            feed.Start();
            Task.Run(() =>
            {
                while (feed.IsListening)
                    try
                    {
                        var context = feed.GetContext();
                        context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(NoPrices));
                        context.Response.Close();
                    }
                    catch (Exception) { }
            });
            OnMain(() => { StaticVariables.APILink = "http://" + ServerFixture.Ip + ":5082"; return StaticVariables.TimmerValue = 2; });
            See("00:00");
            See("00:59");
            feed.Stop();
            // After the empty feed, the screen still shows the earlier USD rate.
            See("279.80");
            Assert.Single(App.Database.GetForexRatesDBModalsAsync().Result, x => x.currency_code == "PKR");
            Assert.True(Until(() => App.Database.GetDDTTratesTable().Result.Count > 0));
            Assert.NotEmpty(App.Database.GetBranchLocatorVMsAsync().Result);
            Assert.NotEmpty(App.Database.GetContactUsAsync().Result);
            Assert.NotEmpty(App.Database.GetNewsAndPromotionsAsync().Result);
            Assert.NotEmpty(App.Database.GetDDTTchargesListAsync().Result);
            // The currency list keeps its five default entries.
            Assert.Equal(5, App.Database.GetForexRatesItemAsync().Result.Count);
        }

        [Fact]
        public void OfflineStartListsTheStoredBuyingRates()
        {
            Start();
            CrossConnectivity.Current.IsConnected = false;
            // The first start stored the rates, so the offline restart can list them.
            Restart();
            See("USD");
            See("279.80");
            DontSee("281.50");
        }

        [Fact]
        public void OfflineStartWithNothingStoredAlertsAndOpensWithoutRates()
        {
            CrossConnectivity.Current.IsConnected = false;
            // Starting the host directly skips Start, so nothing is stored, and the alert is given
            // a longer wait.
            Host = QuanoVio.Host.PhoneHost.Start();
            See("[dialog] Alert! / No internet connection.", 20);
            Do("tap Ok");
            See("== Forex Rates ==");
            DontSee("USD");
        }

        [Fact]
        public void BackOnTheFirstScreenAsksToExitAndYesEndsTheApp()
        {
            Start();
            Do("back");
            See("Are you sure you want to exit?");
            Do("tap No");
            // No leaves the app running, while Yes must end it within five seconds.
            Assert.False(Host.Ended);
            Do("back");
            See("Are you sure you want to exit?");
            Do("tap Yes");
            Assert.True(Host.EndedEvent.Wait(5000));
        }

    }
}
