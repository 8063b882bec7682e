/*
 * Tests the Forex Rates list and the Currency Converter through the running app. The rates list
 * depends on the rate type chosen in a popup and on the currencies ticked in another popup. That
 * currency choice is written to the database and survives a restart, and a pull reloads the list.
 * The converter tests use the amount keypad, the currency and rate-type popups and the swap
 * button, and check both amount fields and the font sizes that depend on the amount's length. The
 * helpers parse the host's screen text, where a popup's content follows a "-- popup --" line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Plugin.Connectivity;
using QuanoVio.Utilities;
using Xamarin.Forms;
using Xunit;

namespace QuanoVio.Tests
{
    public class ForexRatesTests : AppTest
    {
        [Fact]
        public void RateTypeAndChosenCurrenciesShapeTheListAndTheChoiceOutlivesARestart()
        {
            Start();
            // Tapping the rate-type label opens a popup with the current type ticked; tapping a
            // row picks that type.
            Do("tap Buying Rate");
            SeeChecked("Buying Rate");
            Do("tap Selling Rate");
            foreach (var row in new[] { Row("USD", "US Dollar", "281.50"), Row("GBP", "British Pound", "376.20"), Row("UAE", "UAE Dirham", "76.85"), Row("KWD", "Kuwaiti Dinar", "918.50"), Row("SAR", "Saudi Riyal", "75.05") })
                See(row);
            Do("tap Selling Rate");
            SeeChecked("Selling Rate");
            // Switching back to buying shows KWD at its buying rate of 908.00, and its selling
            // 918.50 is no longer on the screen.
            Do("tap Buying Rate");
            See(Row("KWD", "Kuwaiti Dinar", "908.00"));
            DontSee("918.50");

            Do("tap Add/Remove Currencies");
            // Ticked rows come in the popup's own order, so adding EUR puts it after GBP, not at
            // the end.
            SeeChecked("USD", "GBP", "UAE", "KWD", "SAR");
            Do("tap EUR");
            SeeChecked("USD", "GBP", "EUR", "UAE", "KWD", "SAR");
            See(Row("EUR", "Euro", "325.60"));
            // The choice reaches the database while the popup is still open.
            Assert.Contains("EUR", Stored());
            Do("tap Close");
            Restart();
            See(Row("EUR", "Euro", "325.60"));
            Do("tap Add/Remove Currencies");
            SeeChecked("USD", "GBP", "EUR", "UAE", "KWD", "SAR");
            Do("tap EUR");
            SeeChecked("USD", "GBP", "UAE", "KWD", "SAR");
            // The row disappears asynchronously, so the test polls instead of asserting once.
            Assert.True(Until(() => !Host.Screen.Contains(Row("EUR", "Euro", "325.60"))), Host.Screen);
            Assert.Equal(new[] { "GBP", "KWD", "SAR", "UAE", "USD" }, Stored());
            Do("tap Close");

            // A pull reloads the list from the server and stops the spinner.
            OnMain(() => BindingClass.ForexRatesScreenVM.ForexItems = new List<ForexItem>());
            Assert.True(Until(() => !Host.Screen.Contains("US Dollar")));
            Do("pull");
            See(Row("USD", "US Dollar", "279.80"));
            // A finished pull must clear both the ListView's spinner and the view model's flag.
            Assert.True(Until(() => OnMain(() => !Host.Find<ListView>("listView").IsRefreshing && !BindingClass.ForexRatesScreenVM.IsRefreshing)));
        }

        /// <summary>
        /// One list row in the screen text: code, then name and rate indented by four spaces.
        /// </summary>
        static string Row(string code, string name, string rate) => $"{code}\n    {name}\n    {rate}\n";

        /// <summary>
        /// Titles are sorted so the comparison doesn't depend on the order the database returns
        /// them in.
        /// </summary>
        static string[] Stored() => App.Database.GetForexRatesItemAsync().Result.Select(x => x.Title).OrderBy(x => x).ToArray();

        /// <summary>Waits until the open popup's checkmarked rows are these (named by their first text).</summary>
        void SeeChecked(params string[] rows)
        {
            // Polls because the ticks change after the tap returns; on timeout the message lists
            // the ticked rows and the whole screen.
            Assert.True(Until(() => Checked().SequenceEqual(rows)), "Checked: " + string.Join(",", Checked()) + "\n" + Host.Screen);
        }

        IEnumerable<string> Checked()
        {
            // Keeps the trimmed lines after the first "-- popup --" up to the next "==" or "--"
            // header, which is where the popup's content ends.
            var lines = Host.Screen.Split('\n').Select(x => x.Trim()).SkipWhile(x => x != "-- popup --").Skip(1).TakeWhile(x => !x.StartsWith("==") && !x.StartsWith("--")).ToList();
            var rows = new List<List<string>>();
            foreach (var line in lines)
                if (line == "-") rows.Add(new List<string>());
                else if (rows.Count > 0) rows[^1].Add(line);
            // A "-" line opens a row. Lines before the first "-" are dropped. A row counts as
            // ticked when it holds "(checkmark)", and it is named by its first line not in
            // parentheses, e.g. "-", "USD", "(checkmark)" gives USD.
            return rows.Where(r => r.Contains("(checkmark)")).Select(r => r.First(x => !x.StartsWith("(")));
        }

    }

    public class CurrencyConverterTests : AppTest
    {
        [Fact]
        public void KeysBuildTheAmountAndEachChoiceConvertsAgain()
        {
            OpenConverter();
            See("Selling Rate");
            See("USD\n  US Dollar\n  (swap.png)\n  (PKR.png)\n  PKR\n  Pakistani Rupee\n");
            // The converter opens on USD to PKR with an amount of 1, so 1 × 281.5 selling gives
            // 281.5.
            Amounts("1", "281.5");
            Do("tap backspace.png");
            // Deleting the only digit leaves "0", and typing 0 and then 5 gives "5", not "05".
            Amounts("0", "0");
            Do("tap 0");
            Do("tap 5");
            Amounts("5", "1407.5");
            Do("tap backspace.png");
            Do("tap 1");
            Do("tap .");
            Do("tap 5");
            // 1.5 × 281.5 = 422.25, shown with one decimal as 422.3.
            Amounts("1.5", "422.3");
            Do("tap .");
            // A second decimal point is refused with a dialog and leaves both amounts unchanged.
            See("[dialog] Invalid Input String!");
            Do("tap OK");
            Amounts("1.5", "422.3");
            Do("tap backspace.png");
            Do("tap backspace.png");
            Do("tap 5");
            // Two backspaces turn "1.5" into "1", so the 5 makes 15, and 15 × 281.5 = 4222.5.
            Amounts("15", "4222.5");

            Do("tap USD");
            See("TRY\n    Turkish Lira\n");
            Pick("KWD");
            // 15 KWD × 918.5 = 13777.5 PKR.
            Amounts("15", "13777.5");
            Do("tap PKR");
            Pick("USD");
            // With USD on the right, 13777.5 / 281.5 ≈ 48.94, shown as 48.9.
            Amounts("15", "48.9");
            Do("tap Selling Rate");
            See("Selling Rate\n    (checkmark)\n");
            Pick("Buying Rate");
            // At buying rates, 15 × 908 / 279.8 ≈ 48.68, shown as 48.7.
            Amounts("15", "48.7");
            Do("tap swap.png");
            See("USD\n  US Dollar\n  (swap.png)\n  (KWD.png)\n  KWD\n  Kuwaiti Dinar\n");
            // Swapping sides converts 15 USD to KWD: 15 × 279.8 / 908 ≈ 4.62, shown as 4.6.
            Amounts("15", "4.6");
        }

        [Fact]
        public void ACurrencyWithoutARateLeavesTheRightSideAndFontsAsTheyWere()
        {
            // Starting offline leaves no rates, so the right side stays 0 whatever is typed.
            CrossConnectivity.Current.IsConnected = false;
            Host = QuanoVio.Host.PhoneHost.Start();
            See("[dialog] Alert! / No internet connection.", 20);
            Do("tap Ok");
            OpenConverter(false);
            Amounts("1", "0");
            Do("type entryLeft 123456789012");
            Amounts("123456789012", "0");
            // Even a twelve-digit amount keeps both fonts at 30 when there is no rate.
            Assert.Equal((30.0, 30.0), Fonts());
        }

        [Fact]
        public void FontsFollowTheLengthAndAnEmptiedAmountEmptiesTheRightSide()
        {
            OpenConverter();
            Do("tap PKR");
            Pick("USD");
            // Font size by amount length: up to 7 gives 30, 8 to 9 give 22, 10 gives 17, 11 gives
            // 14 and 12 gives 10. KWD to USD is used because it gives right amounts of the same
            // length.
            foreach (var (length, size) in new[] { (7, 30.0), (8, 22.0), (9, 22.0), (10, 17.0), (11, 14.0), (12, 10.0) })
            {
                var amount = "123456789012".Substring(0, length);
                Do("type entryLeft " + amount);
                Amounts(amount, amount);
                Assert.Equal((size, size), Fonts());
            }
            Do("type entryLeft ");
            // Clearing the left entry empties the right one instead of showing 0.
            Amounts("", "");
        }

        void OpenConverter(bool start = true)
        {
            if (start) Start();
            See("== Forex Rates ==");
            Do("menu");
            Do("tap Currency Converter");
            See("== Currency Converter ==");
        }

        /// <summary>
        /// Both entry fields as the screen text shows them, left above right.
        /// </summary>
        void Amounts(string left, string right) => See($"[entry : {left}]\n  [entry : {right}]\n");

        /// <summary>Taps a row of the open popup and waits for the popup to close.</summary>
        void Pick(string row)
        {
            Do("tap " + row);
            // The pick is done only once the popup has left the screen.
            Assert.True(Until(() => !Host.Screen.Contains("-- popup --")), Host.Screen);
        }

        (double, double) Fonts() => OnMain(() => (BindingClass.currenciesModel.LeftFont, BindingClass.currenciesModel.RightFont));
    }
}
