/*
 * Builds the app's side menu and navigates from it. The constructor fills a list of top-level
 * entries, each with a title, an icon and a page type; the two remittance entries also carry a
 * grouped sub-list of provider entries. The list is then handed to listView. When a grouped entry
 * is selected, the handler replaces the application's whole main page with a new MainPage. Its
 * detail shows a fresh instance of the entry's page type, coloured from the entry's hex strings,
 * and the selection is then cleared so the same entry can be picked again.
 */
using QuanoVio.Utilities;
using QuanoVio.Views.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : ContentPage
    {
        /// <summary>
        /// Menu order follows the order of the Add calls below. A List&lt;T&gt; raises no change
        /// notifications, so items added after ItemsSource is set would not show up.
        /// </summary>
        public List<MasterPageItem> masterPageItems = new List<MasterPageItem>();

        public MasterPage()
        {
            // Creates the controls declared in XAML, including listView, which the last line of
            // the constructor uses; nothing that touches listView may move above this call.
            InitializeComponent();

            masterPageItems.Add(new MasterPageItem
            {
                Title = "My Profile",
                IconSource = "user.png",
                TargetType = typeof(MyProfile)
            });            

            masterPageItems.Add(new MasterPageItem
            {
                Title = "Forex Rates",
                IconSource = "ForexRateBlack.png",
                TargetType = typeof(ForexRates)
            });            

            masterPageItems.Add(new MasterPageItem
            {
                Title = "Currency Converter",
                IconSource = "CurrencyConverterBlack.png",
                TargetType = typeof(CurrencyConverter)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = "Place Order",
                IconSource = "COrder.png",
                TargetType = typeof(CreateOrder)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = "My Orders",
                IconSource = "myOrders.png",
                TargetType = typeof(MyOrders)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = "Branch Locator",
                IconSource = "location.png",
                TargetType = typeof(BranchLocator)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = "Home Remittance",
                IconSource = "receiveBlack.png",
                TargetType = typeof(ReceiveRemittance),
                GroupedList = new List<MasterPageGrouped>
                {
                    new MasterPageGrouped
                    {
                        // Grouped entries are turned into pages with Activator.CreateInstance and
                        // a cast to Page. TargetType must therefore be a Page type with a public
                        // parameterless constructor, or selecting the entry throws. Both colour
                        // strings go through Color.FromHex. IsText and IsImage are strings, and
                        // here they are set as opposites.
                        IconSource = "WUM.png",
                        TargetType = typeof(WesternUnionReceive),
                        BarBackGroundColor = "#000000",
                        BarTextColor = "#ffffff",
                        IsText = "False",
                        IsImage = "True",
                        Title = "Western Union"
                    },

                    new MasterPageGrouped
                    {
                        IconSource = "MGFull.png",
                        TargetType = typeof(MoneyGramReceive),
                        BarBackGroundColor = "#ffffff",
                        BarTextColor = "#000000",
                        IsText = "False",
                        IsImage = "True",
                        Title = "MoneyGram"
                    },

                    new MasterPageGrouped
                    {
                        IconSource = "RiaFull.png",
                        TargetType = typeof(RiaReceive),
                        BarBackGroundColor = "#ffffff",
                        BarTextColor = "#000000",
                        IsText = "False",
                        IsImage = "True",
                        Title = "Ria"
                    }
                }
            });

            // The Telegraphic Transfer bar colour below has eight hex digits, which Color.FromHex
            // reads as alpha, red, green, blue, so the leading ff makes the bar fully opaque. The
            // six-digit colours elsewhere carry no alpha.
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Outward Remittance",
                IconSource = "SendBlack.png",
                TargetType = typeof(SendRemittance),
                GroupedList = new List<MasterPageGrouped>
                {
                    new MasterPageGrouped
                    {
                        // This entry opens WesternUnionReceive, the same page type as the Western
                        // Union entry under Home Remittance, while the MoneyGram entry in this
                        // group uses MoneyGramSend.
                        IconSource = "WUM.png",
                        TargetType = typeof(WesternUnionReceive),
                        BarBackGroundColor = "#000000",
                        BarTextColor = "#ffffff",
                        IsText = "False",
                        IsImage = "True",
                        Title = "Western Union"
                    },

                    new MasterPageGrouped
                    {
                        IconSource = "MGFull.png",
                        TargetType = typeof(MoneyGramSend),
                        BarBackGroundColor = "#ffffff",
                        BarTextColor = "#000000",
                        IsText = "False",
                        IsImage = "True",
                        Title = "MoneyGram"
                    },

                    new MasterPageGrouped
                    {
                        IconSource = "TelegraphicTransfer.png",
                        TargetType = typeof(TelegraphicTransfer),
                        BarBackGroundColor = "#ff054ca1",
                        BarTextColor = "#ffffff",
                        IsText = "True",
                        IsImage = "False",
                        Title = "Telegraphic Transfer"
                    }
                }
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = "Branchless Banking",
                IconSource = "BranchlessBanking.png",
                TargetType = typeof(BranchlessBanking)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = "News And Promotions",
                IconSource = "newsBlack.png",
                TargetType = typeof(NewsAndPromotions)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = "Contact us",
                IconSource = "phoneBlack.png",
                TargetType = typeof(ContactUs)
            });

            listView.ItemsSource = masterPageItems;
        }

        /// <summary>
        /// Handles selection in the grouped list. Setting SelectedItem to null at the end raises
        /// ItemSelected again with a null item. The null check below ends that second call at once,
        /// so clearing the selection does not loop.
        /// </summary>
        void ListViewGrouped_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The as cast gives null both on deselection and for any selected item that is not a
            // MasterPageGrouped, and both cases do nothing.
            var data = e.SelectedItem as MasterPageGrouped;

            if (data != null)
            {
                // Assigning Application.Current.MainPage drops the current page tree, including
                // this menu and any pages pushed on the old detail, instead of pushing onto it.
                var mainPage = Application.Current;

                // The detail is a NavigationPage around the new page, so the bar takes the entry's
                // title and colours. Example: picking Ria gives a bar titled "Ria" with #ffffff
                // background and #000000 text, over a white page. The whole MainPage is also
                // wrapped in an outer NavigationPage.
                mainPage.MainPage = new NavigationPage(new MainPage
                {
                    Detail = new NavigationPage((Page)System.Activator.CreateInstance(data.TargetType))
                    {
                        Title = data.Title,
                        BarBackgroundColor = Color.FromHex(data.BarBackGroundColor),
                        BackgroundColor = Color.White,
                        BarTextColor = Color.FromHex(data.BarTextColor),
                    }
                });

                ((ListView)sender).SelectedItem = null;
            }
        }
    }
}
