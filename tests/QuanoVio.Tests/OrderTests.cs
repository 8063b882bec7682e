/*
 * Tests order placing against the server started by the test fixture. A user is registered on the
 * server and stored in the app's database; the server is changed through its backoffice paths; and
 * the app and the server's stored orders are then compared. The Create Order form is checked for
 * required fields, product-dependent currency and charges choices, and a failing submit. My Orders
 * status colours are checked by walking the row's view tree. The order amount calculation and the
 * order-row mapping are also called directly, away from any screen, with worked values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using QuanoVio.UserModModals;
using QuanoVio.Utilities;
using Xamarin.Forms;
using Xunit;

namespace QuanoVio.Tests
{
    public class OrderTests : AppTest
    {
        /// <summary>
        /// The same identity number is used for registration, order posts and order queries, so the
        /// server can match them.
        /// </summary>
        const string Cnic = "35202-1234567-1";

        /// <summary>A user the server knows and the app has stored, as after registration.</summary>
        static RegisterUser Registered(string phone, bool active)
        {
            var user = new RegisterUser { FirstName = "Ali", LastName = "Khan", PhoneNumber = phone, CNIC = Cnic };
            // The server gets the user before IsActive is set, so only the local copy carries that
            // flag.
            Post("/api/RegisterUser?isUpdate=false", user);
            user.IsActive = active;
            App.Database.SaveRegisterUserAsync(user).Wait();
            return user;
        }

        /// <summary>
        /// Blocks on the HTTP call and returns the response body as text.
        /// </summary>
        static string Post(string path, object body) =>
            ServerFixture.Http.PostAsync(path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;

        [Fact]
        public void ApprovedUserPlacesATelegraphicTransferOrderThatTheServerNumbersAndTheAppStores()
        {
            // A stored user who is not active is stopped at Place Order and sent back to Forex
            // Rates.
            Registered("923007770001", false);
            Start();
            Do("menu");
            Do("tap Place Order");
            See("[dialog] Alert! / Please wait for registration confirmation.");
            Do("tap Ok");
            See("== Forex Rates ==");

            // After backoffice approval, the same run of the app lets the user in, so approval is
            // checked again on each tap.
            Server(HttpMethod.Post, "/backoffice/approve?phone=923007770001");
            Do("menu");
            Do("tap Place Order");
            See("== Create Order ==");
            Do("tap Submit");
            See("[dialog] Alert! / Please provide complete information.");
            Do("tap Ok");

            Do("tap FC Selling");
            See("Demand Draft");
            Do("tap Telegraphic Transfer");
            See("Charges Type");
            // The currency list for Telegraphic Transfer offers AUD but not CAD.
            Do("tap USD");
            See("AUD");
            DontSee("CAD");
            Do("tap GBP");
            Do("type Enter your Amount* 100");
            See("37790");
            Do("tap Educational");
            Do("tap Personal");
            // Switching the charges type from Educational to Personal raises the amount from 37790
            // to 37800.
            See("37800");
            Do("tap Submit");
            See("[dialog] Alert! / Please provide complete information.");
            Do("tap Ok");

            // A fix makes the branch picker show distances in the names, as the distance-name test
            // above shows.
            Do("gps 24.85 67.0");
            Do("tap Your Preferred Branch *");
            See("Karachi Main Branch( 1.08 Km. )");
            Do("tap Karachi Clifton Branch");
            Do("type Comments if any (Optional) please call");
            var link = StaticVariables.APILinkXPRT;
            // Submitting to the port where nothing answers must show the retry dialog. Putting the
            // link back lets the same form submit again.
            StaticVariables.APILinkXPRT = Nowhere;
            Do("tap Submit");
            See("[dialog] Alert! / Something went wrong. Try again.");
            Do("tap Ok");
            StaticVariables.APILinkXPRT = link;
            Do("tap Submit");
            See("[dialog] Success! / Your order is placed. You will be contacted soon.");
            Do("tap Ok");
            See("== Forex Rates ==");

            var stored = OnMain(() => App.Database.GetOrdersListAsync().Result).Single();
            // The server's body is a JSON string whose content is itself a JSON list, so it is
            // deserialized twice.
            var sent = JsonConvert.DeserializeObject<List<OrderUserVM>>(JsonConvert.DeserializeObject<string>(
                Server(HttpMethod.Get, "/api/Orders?phone=923007770001&cnic=" + Cnic))).Single();
            Assert.True(stored.UID > 0);
            // The app stores the order under the number the server gave it, not under a number of
            // its own.
            Assert.Equal(sent.UID, stored.UID);
            Assert.Equal(("Telegraphic Transfer", "GBP", 100.0, 37800.0, "20", "Karachi Clifton Branch", "please call", "Pending", "Ali Khan"),
                (sent.ProductOrdered, sent.Currency, sent.Amount, sent.Amount_get_pay, sent.Charges, sent.preferredBranch, sent.comments, stored.Status, sent.Client_Name));
        }

        [Fact]
        public void MyOrdersShowsTheServersOrdersAndAPullShowsTheNewStatusInItsColour()
        {
            Registered("923007770002", true);
            // The order is created on the server directly, so My Orders can show it only by
            // loading it from the server.
            var order = JsonConvert.DeserializeObject<OrderUserVM>(JsonConvert.DeserializeObject<string>(Post("/api/Order", new OrderUserVM
            {
                ProductOrdered = "FC Buying", Currency = "USD", Amount = 50, Amount_get_pay = 14075, preferredBranch = "Lahore Gulberg Branch",
                phoneNumber = "923007770002", CNIC = Cnic
            })));
            Start();
            Do("menu");
            Do("tap My Orders");
            See("Order # " + order.UID);
            foreach (var text in new[] { "Pending", "FC Buying", "50", "USD", "14075", "Lahore Gulberg Branch", order.CreatedDateTime.ToString("MMMM dd yyyy"), order.CreatedDateTime.ToString("hh:mm tt") })
                See(text);
            // A Pending order is drawn in red.
            Assert.Equal(Color.Red, StatusColour());

            Server(HttpMethod.Post, $"/backoffice/orders/{order.UID}/status?status=In%20Progress");
            Do("pull");
            See("In Progress");
            DontSee("Pending");
            Assert.Equal(Color.Orange, StatusColour());
            // A pull also updates the stored order's status, not only the screen.
            Assert.Equal("In Progress", OnMain(() => App.Database.GetOrdersListAsync().Result).Single().Status);

            Server(HttpMethod.Post, $"/backoffice/orders/{order.UID}/status?status=Completed");
            Do("pull");
            See("Completed");
            Assert.Equal(Color.Green, StatusColour());
        }

        /// <summary>The colour of the first row's status label.</summary>
        Color StatusColour() => OnMain(() =>
        {
            // Depends on the row template: Frame, then StackLayout, then the first child
            // StackLayout, whose second child is the status label.
            var cell = (ViewCell)((ITemplatedItemsView<Cell>)Host.Find<ListView>("listView")).TemplatedItems[0];
            var status = ((StackLayout)((StackLayout)((Frame)cell.View).Content).Children[0]).Children[1];
            return ((Label)status).TextColor;
        });

        [Fact]
        public void DDTTRatesAreKeptOnceAcrossStartsAndTheOrderAmountFollowsProductCurrencyAndChargesType()
        {
            Start();
            // The first launch stores the rates in the background, so the test waits for them.
            Assert.True(Until(() => App.Database.GetDDTTratesTable().Result.Count > 0));
            // The second launch's load inserts rows under new keys.
            Restart();
            Assert.True(Until(() => App.Database.GetDDTTratesTable().Result.Any(x => x.UID > 8)));
            // After the restart some row has a UID above 8 while the count stays 8, so the new
            // load replaces the rows rather than adding to them.
            Assert.Equal(8, App.Database.GetDDTTratesTable().Result.Count);

            // Nothing shows the view model here, so it is driven from the test's thread.
            var vm = BindingClass.CreateOrderVM = new CreateOrderVM();
            string Convert(string product, string currency, string amount, string chargesType = "Educational")
            {
                (vm.SelectedProduct, vm.TitleCurrency, vm.Amount, vm.SelectedChargesType) = (product, currency, amount, chargesType);
                MethodUtil.ConvertPlaceOrderCurrencyAsync().Wait();
                return vm.AmountYouWillGet;
            }
            // FC Selling uses 279.8 per USD (2 → 559.6) and FC Buying 281.5 (2 → 563). CHF has no
            // rate and gives 0.
            Assert.Equal("559.6", Convert("FC Selling", "USD", "2"));
            Assert.Equal("563", Convert("FC Buying", "USD", "2"));
            Assert.Equal("0", Convert("FC Selling", "CHF", "2"));
            Assert.Equal("2840", Convert("Telegraphic Transfer", "USD", "10"));
            // Personal costs 10 more than Educational, and Demand Draft 5 more than Telegraphic
            // Transfer. CAD gives 0 here.
            Assert.Equal("2850", Convert("Telegraphic Transfer", "USD", "10", "Personal"));
            Assert.Equal("2845", Convert("Demand Draft", "USD", "10"));
            Assert.Equal("2855", Convert("Demand Draft", "USD", "10", "Personal"));
            Assert.Equal("0", Convert("Demand Draft", "CAD", "10", "Personal"));
            // An empty amount shows the placeholder text, which depends on the product.
            Assert.Equal("Amount you will get", Convert("FC Selling", "USD", ""));
            Assert.Equal("Amount you will pay", Convert("FC Buying", "USD", ""));
            Assert.Equal("Amount you will pay", Convert("Demand Draft", "USD", ""));

            // An amount of 0 resets the charges fields and computes nothing.
            vm.ChargesAmountE = vm.ChargesAmountP = "15";
            // Zero also sets both charges fields back to "0".
            Assert.Equal("Amount you will pay", Convert("Telegraphic Transfer", "USD", "0"));
            Assert.Equal(("0", "0", "0"), (vm.Amount, vm.ChargesAmountE, vm.ChargesAmountP));

            // With no charges of the chosen type, the amount shown before stays.
            Convert("Telegraphic Transfer", "USD", "10");
            App.Database.DeleteAllDDTTcharges().Wait();
            // Once every charges row is deleted, a new calculation leaves the last amount, 2840,
            // as it was.
            Assert.Equal("2840", Convert("Telegraphic Transfer", "USD", "20"));
            Assert.Equal("2840", Convert("Demand Draft", "USD", "20", "Personal"));
        }

        [Fact]
        public void AssignUsersOrderDataToVMColoursStatusesNamesOrderTypesAndFormatsDateAndTime()
        {
            var at = new DateTime(2026, 3, 5, 14, 7, 0);
            var rows = MethodUtil.AssignUsersOrderDataToVM(new[] { ("Pending", "FC Selling"), ("In Progress", "FC Buying"), ("Completed", "Telegraphic Transfer"), ("Cancelled", "Demand Draft") }
                .Select((x, i) => new OrderUserVM { UID = 40 + i, Status = x.Item1, ProductOrdered = x.Item2, Amount = 12.5, Amount_get_pay = 3497.5, Currency = "USD", preferredBranch = "Multan Cantt Branch", comments = "c", CreatedDateTime = at }).ToList());
            // The colours are Pending red, In Progress orange, Completed green and Cancelled
            // black.
            Assert.Equal(new[] { "Red", "Orange", "Green", "Black" }, rows.Select(x => x.OrderBackground));
            Assert.Equal(new[] { "FC Selling", "FC Buying", "Telegraphic Transfer", "Demand Draft" }, rows.Select(x => x.OrderType));
            Assert.Equal(new[] { "40", "41", "42", "43" }, rows.Select(x => x.OrderNo));
            // 2026-03-05 14:07 becomes "March 05 2026" and "02:07 PM", and the numbers are shown
            // as text without trailing zeros.
            Assert.All(rows, x => Assert.Equal(("12.5", "3497.5", "USD", "Multan Cantt Branch", "c", "March 05 2026", "02:07 PM"),
                (x.Amount, x.Amount_get_pay, x.Currency, x.PreferredBranch, x.Comments, x.Date, x.Time)));
            // An empty input gives an empty list.
            Assert.Empty(MethodUtil.AssignUsersOrderDataToVM(new List<OrderUserVM>()));
        }
    }
}
