using System.Linq;
using System.Threading;
using Plugin.Connectivity;
using Plugin.LocalNotification;
using QuanoVio.Utilities;
using QuanoVio.ViewModal;
using Xamarin.Forms;
using Xunit;

namespace QuanoVio.Tests
{
    public class InformationTests : AppTest
    {
        static readonly string[] Headers = { "Live Open Market Rates", "Zero Charges on Educational Transfers", "New Branch in Multan", "Extended Saturday Hours" };

        [Fact]
        public void NewsListsOpensAndDeletesAnItemThatStaysGoneAfterARefresh()
        {
            Start();
            Do("menu");
            Do("tap News And Promotions");
            foreach (var header in Headers)
                See(header);
            See("(picture)");
            Do("tap Zero Charges on Educational Transfers");
            See("05 Dec 2026");
            See("Send tuition fees abroad by Telegraphic Transfer");
            Assert.Equal(2, Host.Screen.Split("(picture)").Length - 1);
            // Back goes from the item to the list and asks nothing.
            Do("back");
            See("Extended Saturday Hours");
            Do("wait 1");
            DontSee("[dialog]");
            Do("tap Zero Charges on Educational Transfers");
            See("05 Dec 2026");
            Do("tap Delete");
            See("Extended Saturday Hours");
            Assert.True(Until(() => !Host.Screen.Contains("Zero Charges")), Host.Screen);
            Pull();
            See("Live Open Market Rates");
            DontSee("Zero Charges");
            Assert.DoesNotContain(App.Database.GetNewsAndPromotionsAsync().Result, n => n.Header == Headers[1]);
        }

        [Fact]
        public void ContactUsShowsTheServersOfficesAndTheStoredOnesOffline()
        {
            Start();
            foreach (var online in new[] { true, false })
            {
                if (!online)
                {
                    CrossConnectivity.Current.IsConnected = false;
                    Restart();
                }
                Do("menu");
                Do("tap Contact us");
                foreach (var text in new[] { "Head Office", "3rd Floor, Mehran Chambers, I.I. Chundrigar Road, Karachi", "021-32410560", "headoffice@quanovio.com.pk", "Regional Office North", "042-35761800" })
                    See(text);
            }
        }

        [Fact]
        public void NewsNotifiesAndSavesOnlyNewItemsFiltersDeletedOnesOnEveryPathAndUsesTheCacheOffline()
        {
            Start();
            var db = App.Database;
            // The first load: every item is new, gets one notification and is stored with its images.
            Assert.True(Until(() => db.GetNewsAndPromotionsAsync().Result.Count == 4));
            Assert.Equal(Headers, NotificationCenter.Current.Shown.Select(n => n.Title));
            Assert.Equal(new[] { 1, 2, 1, 0 }, db.GetNewsAndPromotionsAsync().Result.Select(n => n.Image.Count));

            // The server now has an item the cache lacks, and the user has deleted another one.
            var cached = db.GetNewsAndPromotionsAsync().Result;
            db.DeleteNewsAndPromotionsAsync(cached.Single(n => n.Header == Headers[2]).RefNumber).Wait();
            var deleted = cached.Single(n => n.Header == Headers[0]);
            db.SaveDeletedNewsListAsync(new DeletedNewsList { Header = deleted.Header, Description = deleted.Description }).Wait();
            NotificationCenter.Current.Clear();

            // Pulling asks the server: only the new item is notified and saved; the deleted one is not shown.
            Do("menu");
            Do("tap News And Promotions");
            See("Extended Saturday Hours");
            Pull();
            See(Headers[2]);
            DontSee(Headers[0]);
            Assert.Equal(new[] { Headers[2] }, NotificationCenter.Current.Shown.Select(n => n.Title));
            var stored = db.GetNewsAndPromotionsAsync().Result;
            Assert.Equal(Headers.OrderBy(h => h), stored.Select(n => n.Header).OrderBy(h => h));
            Assert.Single(stored.Single(n => n.Header == Headers[2]).Image);

            // Offline, a new launch shows the cache, still without the deleted item.
            CrossConnectivity.Current.IsConnected = false;
            Restart();
            Do("menu");
            Do("tap News And Promotions");
            See(Headers[1]);
            See(Headers[2]);
            DontSee(Headers[0]);

            // Online with an empty cache, the server's items are stored and notified, less the deleted one.
            foreach (var news in db.GetNewsAndPromotionsAsync().Result)
                db.DeleteNewsAndPromotionsAsync(news.RefNumber).Wait();
            NotificationCenter.Current.Clear();
            CrossConnectivity.Current.IsConnected = true;
            Restart();
            Assert.True(Until(() => NotificationCenter.Current.Shown.Count == 3));
            Assert.Equal(Headers.Skip(1), NotificationCenter.Current.Shown.Select(n => n.Title));
            Assert.Equal(Headers.Skip(1), db.GetNewsAndPromotionsAsync().Result.Select(n => n.Header));
        }

        /// <summary>Pulls the news list and waits until the refresh has finished.</summary>
        void Pull()
        {
            Do("pull");
            Assert.True(Until(() => !OnMain(() => Host.Find<ListView>("listView").IsRefreshing)));
        }

    }
}
