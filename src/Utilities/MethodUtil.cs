/*
 * Holds the app's static helpers: permission prompts, loaders that fill shared view models from a
 * REST API with a local database as fallback, currency and order-amount calculators, fixed HTML
 * page content, local notifications and branch distances. Several loaders follow one pattern: with
 * no network, an unreachable server, a non-OK reply or an exception they read a cached table;
 * otherwise they fetch from the API, store the rows and assign them to a BindingClass property.
 * StaticVariables.LstRates, filled by GetRates or AssignPersistantRates, is what ConvertCurrencies
 * and ConvertPlaceOrderCurrencyAsync read, so rates must be loaded before those run. DDTTCharges
 * and DDTTRates fill the tables the order calculation reads. DeleteLocalNews records a deleted
 * item's header and description so that GetNewsAndPromotions keeps filtering it out of later
 * fetches.
 */
using QuanoVio.Modals;
using QuanoVio.UserModModals;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.LocalNotification;
using Refit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuanoVio.Utilities
{
    /// <summary>
    /// Keeps no state of its own. Every result is written into BindingClass or StaticVariables,
    /// which other parts of the app bind to or read, so these methods work through side effects
    /// rather than return values, apart from the permission checks, CheckConnectivity,
    /// AssignUsersOrderDataToVM and DistanceBetweenLocations.
    /// </summary>
    public static class MethodUtil
    {
        /// <summary>
        /// Returns true when the app may use location while in use. The status is checked first,
        /// and the user is prompted only if it is not already Granted.
        /// </summary>
        public static async Task<bool> CheckforLocationPermissions()
        {
            var InUseStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

            // Asking again only when needed keeps an already granted permission from prompting the
            // user on every call.
            if (InUseStatus != PermissionStatus.Granted)
            {
                InUseStatus = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            }
            // The result of the request, or the checked status if no request was made, decides the
            // answer; any status other than Granted gives false.
            if (InUseStatus == PermissionStatus.Granted)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true only when camera, storage write and storage read are all granted. Each
        /// permission is checked and, if needed, requested on its own, in that fixed order, so the
        /// user may see up to three prompts.
        /// </summary>
        public static async Task<bool> CheckForMediaPermission()
        {
            var CameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();

            if (CameraStatus != PermissionStatus.Granted)
            {
                // A denied camera does not stop the method: the storage permissions below are
                // still checked and requested before the combined answer is built.
                CameraStatus = await Permissions.RequestAsync<Permissions.Camera>();
            }

            var StorageWriteStatus = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

            if (StorageWriteStatus != PermissionStatus.Granted)
            {
                StorageWriteStatus = await Permissions.RequestAsync<Permissions.StorageWrite>();
            }

            var StorageReadStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();

            if (StorageReadStatus != PermissionStatus.Granted)
            {
                StorageReadStatus = await Permissions.RequestAsync<Permissions.StorageRead>();
            }
            // All three statuses must be Granted; one denial among them makes the whole result
            // false even if the other two were allowed.
            if (CameraStatus == PermissionStatus.Granted && StorageReadStatus == PermissionStatus.Granted && StorageWriteStatus == PermissionStatus.Granted)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Fills BindingClass.BranchLocatorVMs. Offline, unreachable, non-OK and failing paths all
        /// read the cached branch table; only a successful fetch replaces the table and the list
        /// with fresh rows. AddDistanceInName reads the list this method sets.
        /// </summary>
        public static async Task GetLocations()
        {
            try
            {
                // IsConnected only says the device has a network, so the cache is used straight
                // away when it is false and no request is attempted.
                if (CheckConnectivity() == false)
                {
                    BindingClass.BranchLocatorVMs = await App.Database.GetBranchLocatorVMsAsync();
                }
                else
                {
                    // Having a network does not mean the API host answers, so the host and port
                    // are probed before the request; a false result goes to the cache below.
                    bool isRemoteReachable = await CrossConnectivity.Current.IsRemoteReachable(StaticVariables.ServerAddress, StaticVariables.port);
                    if (isRemoteReachable == true)
                    {
                        // Refit builds a client for IRefitData against the API base address on
                        // each call; the call returns the raw response so the status code can be
                        // checked here.
                        var responseMessage = await RestService.For<IRefitData>(StaticVariables.APILinkXPRT).GetLocations();
                        if (responseMessage.StatusCode == HttpStatusCode.OK)
                        {
                            var json = await responseMessage.Content.ReadAsStringAsync();
                            // The body is a JSON string whose content is itself JSON, so it is
                            // decoded twice: a body like "[{...}]" in quotes first becomes the
                            // text [{...}], which the next line turns into the branch list.
                            var JSONString = JsonConvert.DeserializeObject<string>(json);

                            var locations = JsonConvert.DeserializeObject<List<BranchLocatorVM>>(JSONString);

                            // The old rows are deleted before the new ones are saved. If the save
                            // then fails, the table stays empty, and the catch below falls back to
                            // it.
                            await App.Database.DeleteAllBranchLocatorsVM();
                            await App.Database.BulkSaveBranchLocations(locations);

                            BindingClass.BranchLocatorVMs = locations;
                        }
                        else
                        {
                            // A reply with any status other than 200 OK leaves the table alone and
                            // shows the cached branches.
                            BindingClass.BranchLocatorVMs = await App.Database.GetBranchLocatorVMsAsync();
                        }
                    }
                    else
                    {
                        // The server did not answer the reachability probe, so the cached branches
                        // are shown.
                        BindingClass.BranchLocatorVMs = await App.Database.GetBranchLocatorVMsAsync();
                    }
                }
            }
            catch (Exception)
            {
                // A malformed answer falls back to the cached branches, as a non-OK one does.
                BindingClass.BranchLocatorVMs = await App.Database.GetBranchLocatorVMsAsync();
            }
        }

        /// <summary>
        /// Fills CurrencyRight from the amount typed in CurrencyLeft, using the rates in
        /// StaticVariables.LstRates for TitleLeft and TitleRight, and then picks font sizes for
        /// both amounts by their text length.
        /// </summary>
        public static void ConvertCurrencies()
        {
            if (BindingClass.currenciesModel.CurrencyLeft != "")
            {
                double leftCurrency = Convert.ToDouble(BindingClass.currenciesModel.CurrencyLeft);
                // Each side's rate is the first entry whose Currency_code equals the selected
                // title, or null when none matches.
                var leftObj = StaticVariables.LstRates.Where(x => x.Currency_code == BindingClass.currenciesModel.TitleLeft).ToList().FirstOrDefault();
                var rightObj = StaticVariables.LstRates.Where(x => x.Currency_code == BindingClass.currenciesModel.TitleRight).ToList().FirstOrDefault();
                // If either currency has no rate, nothing is updated: CurrencyRight and both fonts
                // keep their previous values.
                if (leftObj != null && rightObj != null)
                {
                    // The "Buying Rate" choice converts with the Low values and any other choice
                    // with High, the same split the forex rates screen uses to show a rate.
                    if (BindingClass.currenciesModel.CurrencyType == "Buying Rate")
                    {
                        double leftObjLow = Convert.ToDouble(leftObj.Low);
                        double rightObjLow = Convert.ToDouble(rightObj.Low);
                        // The left amount is scaled by the ratio of the two rates. With Low 280
                        // for the left currency, Low 1 for the PKR base that GetRates adds, and 10
                        // typed, the result is (280 / 1) * 10 = 2800.
                        double calculatedValue = (leftObjLow / rightObjLow) * leftCurrency;
                        // The "#.#" format keeps at most one decimal and drops a trailing zero:
                        // 2800 becomes "2800" and 12.34 becomes "12.3". A value of 0 gives an
                        // empty string, which the next check replaces with "0".
                        var newCalculated = calculatedValue.ToString("#.#");
                        if (newCalculated == "")
                        {
                            newCalculated = "0";
                        }
                        BindingClass.currenciesModel.CurrencyRight = newCalculated;
                    }
                    else
                    {
                        double leftObjHigh = Convert.ToDouble(leftObj.High);
                        double rightObjHigh = Convert.ToDouble(rightObj.High);
                        // Same ratio as the buying branch, built from the High values: High 285
                        // and High 1 with 10 typed gives 2850.
                        double calculatedValue = (leftObjHigh / rightObjHigh) * leftCurrency;
                        var newCalculated = calculatedValue.ToString("#.#");
                        if (newCalculated == "")
                        {
                            newCalculated = "0";
                        }
                        BindingClass.currenciesModel.CurrencyRight = newCalculated;
                    }
                    // The longer the text, the smaller the font: 12 or more characters get Micro,
                    // 11 get Small, 10 get Medium, 8 or 9 get Large, and 7 or fewer get the fixed
                    // size below.
                    if (BindingClass.currenciesModel.CurrencyLeft.Length > 11)
                    {
                        BindingClass.currenciesModel.LeftFont = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                    }
                    else if (BindingClass.currenciesModel.CurrencyLeft.Length > 10)
                    {
                        BindingClass.currenciesModel.LeftFont = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                    }
                    else if (BindingClass.currenciesModel.CurrencyLeft.Length > 9)
                    {
                        BindingClass.currenciesModel.LeftFont = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                    }
                    else if (BindingClass.currenciesModel.CurrencyLeft.Length > 7)
                    {
                        BindingClass.currenciesModel.LeftFont = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                    }
                    else
                    {
                        // Short amounts get a fixed size of 30 instead of a named size, so they
                        // display larger than the named sizes used for longer text.
                        BindingClass.currenciesModel.LeftFont = 30;
                    }
                    // The right amount goes through the same length thresholds as the left one,
                    // using the text just written by the conversion above.
                    if (BindingClass.currenciesModel.CurrencyRight.Length > 11)
                    {
                        BindingClass.currenciesModel.RightFont = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                    }
                    else if (BindingClass.currenciesModel.CurrencyRight.Length > 10)
                    {
                        BindingClass.currenciesModel.RightFont = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                    }
                    else if (BindingClass.currenciesModel.CurrencyRight.Length > 9)
                    {
                        BindingClass.currenciesModel.RightFont = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                    }
                    else if (BindingClass.currenciesModel.CurrencyRight.Length > 7)
                    {
                        BindingClass.currenciesModel.RightFont = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                    }
                    else
                    {
                        BindingClass.currenciesModel.RightFont = 30;
                    }
                }
            }
            else
            {
                // With no left amount the right side is cleared as well; the fonts are left as
                // they were.
                BindingClass.currenciesModel.CurrencyRight = "";
            }
        }

        /// <summary>
        /// Fills CreateOrderVM.AmountYouWillGet for the order form. Foreign-currency products use
        /// the in-memory rates; other products use the draft and transfer rates and charges stored
        /// by DDTTRates and DDTTCharges, so those tables should be filled first.
        /// </summary>
        public static async Task ConvertPlaceOrderCurrencyAsync()
        {
            // An empty or null amount skips all calculation and shows a placeholder text instead,
            // in the else branch at the end.
            if (!String.IsNullOrEmpty(BindingClass.CreateOrderVM.Amount))
            {
                // Only the exact text "0" resets the form; "00" or "0.0" go through the
                // calculation and end up as "0" through the empty-format check.
                if (BindingClass.CreateOrderVM.Amount != "0")
                {
                    var selectedCurrency = BindingClass.CreateOrderVM.TitleCurrency;
                    // For "FC Selling" the amount is multiplied by the currency's Low rate: 100 at
                    // Low 280 gives "28000".
                    if (BindingClass.CreateOrderVM.SelectedProduct == "FC Selling")
                    {
                        // FirstOrDefault returns null when TitleCurrency has no rate, and the
                        // amount is then shown as "0". The Buying branch below does the same.
                        var value = StaticVariables.LstRates.Where(x => x.Currency_code == selectedCurrency).ToList().FirstOrDefault();
                        double calculatedValue = Convert.ToDouble(value?.Low) * Convert.ToDouble(BindingClass.CreateOrderVM.Amount);
                        var newCalculated = calculatedValue.ToString("#.#");
                        if (newCalculated == "")
                        {
                            newCalculated = "0";
                        }
                        BindingClass.CreateOrderVM.AmountYouWillGet = newCalculated;
                    }
                    else if (BindingClass.CreateOrderVM.SelectedProduct == "FC Buying")
                    {
                        var value = StaticVariables.LstRates.Where(x => x.Currency_code == selectedCurrency).ToList().FirstOrDefault();
                        double calculatedValue = Convert.ToDouble(value?.High) * Convert.ToDouble(BindingClass.CreateOrderVM.Amount);
                        var newCalculated = calculatedValue.ToString("#.#");
                        if (newCalculated == "")
                        {
                            newCalculated = "0";
                        }
                        BindingClass.CreateOrderVM.AmountYouWillGet = newCalculated;
                    }
                    else
                    {
                        // Any product other than the two FC types lands here. The "Educational"
                        // charges type selects charge rows with FK_ChargesType 1; every other
                        // charges type uses FK_ChargesType 2 in the else branch below.
                        if (BindingClass.CreateOrderVM.SelectedChargesType == "Educational")
                        {
                            // Charge rows come from the local table that DDTTCharges replaces, so
                            // these figures are only as recent as that method's last successful
                            // run.
                            var ddttallCharges = await App.Database.GetDDTTchargesListAsync();
                            var chargeslist = ddttallCharges.Where(x => x.PriceType == 3 && x.FK_ChargesType == 1).ToList();

                            // Rate rows come from the table that DDTTRates fills. Only active rows
                            // for the selected currency are kept, split by PriceType 2 for drafts
                            // and PriceType 3 for transfers.
                            var ddttallRates = await App.Database.GetDDTTratesTable();
                            var DDListforAmount = ddttallRates.Where(x => x.CurrencyCode == BindingClass.CreateOrderVM.TitleCurrency && x.PriceType == 2 && x.Status == true).ToList();
                            var TTListforAmount = ddttallRates.Where(x => x.CurrencyCode == BindingClass.CreateOrderVM.TitleCurrency && x.PriceType == 3 && x.Status == true).ToList();

                            double totalAmount = 0;
                            // With no matching charge rows the displayed amount is left as it was;
                            // nothing is written to AmountYouWillGet.
                            if (chargeslist.Count > 0)
                            {
                                if (BindingClass.CreateOrderVM.SelectedProduct == "Demand Draft")
                                {
                                    // Every pair of a matching rate row and a matching charge row
                                    // overwrites totalAmount, so when there are several, the last
                                    // pair in list order decides the result; the values are never
                                    // summed.
                                    foreach (var item in DDListforAmount)
                                    {
                                        if (item.CurrencyCode == BindingClass.CreateOrderVM.TitleCurrency)
                                        {
                                            foreach (var chargeItem in chargeslist)
                                            {
                                                if (chargeItem.CurrencyCode == BindingClass.CreateOrderVM.TitleCurrency)
                                                {
                                                    if (chargeItem.FK_ChargesType == 1)
                                                    {
                                                        var charges = Convert.ToDouble(chargeItem.Charges);
                                                        // The charge is a flat amount added once, not scaled
                                                        // by the amount: Price 300, amount 10 and charges
                                                        // 500 give 300 * 10 + 500 = 3500.
                                                        totalAmount = Convert.ToDouble(item.Price) * Convert.ToDouble(BindingClass.CreateOrderVM.Amount) + charges;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (BindingClass.CreateOrderVM.SelectedProduct == "Telegraphic Transfer")
                                {
                                    // Telegraphic transfers repeat the draft loop over the
                                    // PriceType 3 rate rows, with the same last-pair-wins rule.
                                    foreach (var item in TTListforAmount)
                                    {
                                        if (item.CurrencyCode == BindingClass.CreateOrderVM.TitleCurrency)
                                        {
                                            foreach (var chargeItem in chargeslist)
                                            {
                                                if (chargeItem.CurrencyCode == BindingClass.CreateOrderVM.TitleCurrency)
                                                {
                                                    if (chargeItem.FK_ChargesType == 1)
                                                    {
                                                        var charges = Convert.ToDouble(chargeItem.Charges);
                                                        totalAmount = Convert.ToDouble(item.Price) * Convert.ToDouble(BindingClass.CreateOrderVM.Amount) + charges;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // If the product is neither "Demand Draft" nor "Telegraphic
                                // Transfer", or no rate row matched, totalAmount stays 0, formats
                                // to an empty string and is shown as "0".
                                var newCalculated = totalAmount.ToString("#.#");
                                if (newCalculated == "")
                                {
                                    newCalculated = "0";
                                }
                                BindingClass.CreateOrderVM.AmountYouWillGet = newCalculated;
                            }
                        }
                        else
                        {
                            // Same steps as the "Educational" branch, but the charge rows and the
                            // inner check use FK_ChargesType 2.
                            var ddttallCharges = await App.Database.GetDDTTchargesListAsync();
                            var chargeslist = ddttallCharges.Where(x => x.PriceType == 3 && x.FK_ChargesType == 2).ToList();

                            var ddttallRates = await App.Database.GetDDTTratesTable();
                            var DDListforAmount = ddttallRates.Where(x => x.CurrencyCode == BindingClass.CreateOrderVM.TitleCurrency && x.PriceType == 2 && x.Status == true).ToList();
                            var TTListforAmount = ddttallRates.Where(x => x.CurrencyCode == BindingClass.CreateOrderVM.TitleCurrency && x.PriceType == 3 && x.Status == true).ToList();

                            double totalAmount = 0;
                            if (chargeslist.Count > 0)
                            {
                                if (BindingClass.CreateOrderVM.SelectedProduct == "Demand Draft")
                                {
                                    foreach (var item in DDListforAmount)
                                    {
                                        if (item.CurrencyCode == BindingClass.CreateOrderVM.TitleCurrency)
                                        {
                                            foreach (var chargeItem in chargeslist)
                                            {
                                                if (chargeItem.CurrencyCode == BindingClass.CreateOrderVM.TitleCurrency)
                                                {
                                                    if (chargeItem.FK_ChargesType == 2)
                                                    {
                                                        var charges = Convert.ToDouble(chargeItem.Charges);
                                                        // As above, with the charge from the FK_ChargesType
                                                        // 2 row: Price 300, amount 10 and charges 200 give
                                                        // 3200.
                                                        totalAmount = Convert.ToDouble(item.Price) * Convert.ToDouble(BindingClass.CreateOrderVM.Amount) + charges;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (BindingClass.CreateOrderVM.SelectedProduct == "Telegraphic Transfer")
                                {
                                    foreach (var item in TTListforAmount)
                                    {
                                        if (item.CurrencyCode == BindingClass.CreateOrderVM.TitleCurrency)
                                        {
                                            foreach (var chargeItem in chargeslist)
                                            {
                                                if (chargeItem.CurrencyCode == BindingClass.CreateOrderVM.TitleCurrency)
                                                {
                                                    if (chargeItem.FK_ChargesType == 2)
                                                    {
                                                        var charges = Convert.ToDouble(chargeItem.Charges);
                                                        totalAmount = Convert.ToDouble(item.Price) * Convert.ToDouble(BindingClass.CreateOrderVM.Amount) + charges;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                var newCalculated = totalAmount.ToString("#.#");
                                // A "0" here already equals the replacement, so only the empty
                                // string changes the result.
                                if (newCalculated == "" || newCalculated == "0")
                                {
                                    newCalculated = "0";
                                }
                                BindingClass.CreateOrderVM.AmountYouWillGet = newCalculated;
                            }
                        }
                        
                    }
                }
                else
                {
                    // A zero amount resets the amount and both charge fields to "0" but leaves
                    // AmountYouWillGet showing whatever it held before.
                    BindingClass.CreateOrderVM.Amount = "0";
                    BindingClass.CreateOrderVM.ChargesAmountE = "0";
                    BindingClass.CreateOrderVM.ChargesAmountP = "0";
                }
            }
            else
            {
                // Without an amount the result field shows a hint: "FC Selling" gets the "get"
                // wording and every other product the "pay" wording.
                if (BindingClass.CreateOrderVM.SelectedProduct == "FC Selling")
                {
                    BindingClass.CreateOrderVM.AmountYouWillGet = "Amount you will get";
                }
                else
                {
                    BindingClass.CreateOrderVM.AmountYouWillGet = "Amount you will pay";
                }
                
            }
            
        }

        /// <summary>
        /// Fills BindingClass.NewsAndPromotionsVMPage.NewsAndPromotionsVMs. Offline, or when not
        /// forced and the cache has items, it shows the cached items; otherwise it fetches from the
        /// server, saves and notifies for items not yet cached, and shows the result. Items in the
        /// deleted list are dropped on every path.
        /// </summary>
        public static async Task GetNewsAndPromotions(bool forceUpdate)
        {
            try
            {
                // Counts the items announced by notification in this run; the count is reset on
                // each call.
                int badgeCount = 0;
                // Offline, the cached items are shown minus any the user deleted; with an empty
                // cache the page keeps its current list.
                if (CheckConnectivity() == false)
                {
                    var news = await App.Database.GetNewsAndPromotionsAsync();
                    if (news.Count > 0)
                    {
                        var DeletedNewsLists = await App.Database.GetDeletedNewsListAsync();
                        if (DeletedNewsLists.Count > 0)
                        {
                            foreach (var item in DeletedNewsLists)
                            {
                                // Items are matched by Header and Description together, since that
                                // pair is what the deleted list stores. Remove drops only the
                                // first match, so a duplicate pair in the list would still show
                                // once.
                                var obj = news.Where(x => x.Header == item.Header && x.Description == item.Description).ToList().FirstOrDefault();
                                if (obj != null)
                                {
                                    news.Remove(obj);
                                }
                            }
                        }
                        BindingClass.NewsAndPromotionsVMPage.NewsAndPromotionsVMs = news;
                    }
                }
                else
                {
                    // forceUpdate makes the method go to the server even when the cache has items.
                    if (forceUpdate == true)
                    {
                        var isRemoteReachable = await CrossConnectivity.Current.IsRemoteReachable(StaticVariables.ServerAddress, StaticVariables.port);
                        if (isRemoteReachable == true)
                        {
                            var responseMessage = await RestService.For<IRefitData>(StaticVariables.APILinkXPRT).GetNews();
                            if (responseMessage.StatusCode == HttpStatusCode.OK)
                            {
                                var json = await responseMessage.Content.ReadAsStringAsync();
                                var JSONString = JsonConvert.DeserializeObject<string>(json);

                                var news = JsonConvert.DeserializeObject<List<NewsAndPromotionsVM>>(JSONString);

                                // An empty server list leaves both the cache and the displayed
                                // list unchanged.
                                if (news.Count > 0)
                                {

                                    // Deleted items are removed before the comparison with the
                                    // cache, so they are never saved again nor announced by a new
                                    // notification.
                                    var DeletedNewsLists = await App.Database.GetDeletedNewsListAsync();
                                    if (DeletedNewsLists.Count > 0)
                                    {
                                        foreach (var item in DeletedNewsLists)
                                        {
                                            var obj = news.Where(x => x.Header == item.Header && x.Description == item.Description).ToList().FirstOrDefault();
                                            if (obj != null)
                                            {
                                                news.Remove(obj);
                                            }
                                        }
                                    }
                                    var oldNews = new List<NewsAndPromotionsVM>();
                                    var vm = new List<NewsAndPromotionsVM>();
                                    oldNews = await App.Database.GetNewsAndPromotionsAsync();
                                    // An item counts as new when no cached item has the same
                                    // Header and Description; only new items are stamped,
                                    // announced and saved.
                                    if (oldNews.Count > 0)
                                    {
                                        foreach (var item in news)
                                        {
                                            var obj = oldNews.Where(x => x.Header == item.Header && x.Description == item.Description).ToList().FirstOrDefault();
                                            if (obj == null)
                                            {
                                                // RefNumber is the current local time as two-digit
                                                // year, month, day, 12-hour hour, minutes, seconds
                                                // and seven fraction digits, 19 characters in all.
                                                // DeleteLocalNews later deletes the stored row by
                                                // this value.
                                                var refNumber = DateTime.Now.ToString("yyMMddhhmmssfffffff");
                                                item.RefNumber = refNumber;
                                                // Every announcement uses notification id 100 and
                                                // empty returning data.
                                                ShowLocalNotification(100, item.Header, item.Description, "");
                                                badgeCount = badgeCount + 1;
                                                await App.Database.SaveNewsAndPromotionsAsync(item);
                                            }
                                            // The displayed list gets every fetched item, both the
                                            // new ones and those already cached, in server order.
                                            vm.Add(item);
                                        }
                                        
                                    }
                                    else
                                    {
                                        // With an empty cache every fetched item is treated as
                                        // new: each is stamped, announced, shown and saved.
                                        foreach (var item in news)
                                        {
                                            var refNumber = DateTime.Now.ToString("yyMMddhhmmssfffffff");
                                            item.RefNumber = refNumber;
                                            ShowLocalNotification(100, item.Header, item.Description, "");
                                            // The count is set to the full list size on each pass
                                            // rather than incremented, so it ends equal to the
                                            // number of fetched items.
                                            badgeCount = news.Count;
                                            vm.Add(item);
                                            await App.Database.SaveNewsAndPromotionsAsync(item);
                                        }
                                    }
                                    BindingClass.NewsAndPromotionsVMPage.NewsAndPromotionsVMs = vm;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without forceUpdate the cache is preferred, and the server is only asked
                        // when the cache is empty.
                        var news = await App.Database.GetNewsAndPromotionsAsync();
                        if (news.Count > 0)
                        {
                            var DeletedNewsLists = await App.Database.GetDeletedNewsListAsync();
                            if (DeletedNewsLists.Count > 0)
                            {
                                foreach (var item in DeletedNewsLists)
                                {
                                    var obj = news.Where(x => x.Header == item.Header && x.Description == item.Description).ToList().FirstOrDefault();
                                    if (obj != null)
                                    {
                                        news.Remove(obj);
                                    }
                                }
                            }
                            BindingClass.NewsAndPromotionsVMPage.NewsAndPromotionsVMs = news;
                        }
                        else
                        {
                            // The cache is empty here, so the server is probed and, if it answers,
                            // asked for the list.
                            var isRemoteReachable = await CrossConnectivity.Current.IsRemoteReachable(StaticVariables.ServerAddress, StaticVariables.port);
                            if (isRemoteReachable == true)
                            {
                                var responseMessage = await RestService.For<IRefitData>(StaticVariables.APILinkXPRT).GetNews();
                                if (responseMessage.StatusCode == HttpStatusCode.OK)
                                {
                                    var json = await responseMessage.Content.ReadAsStringAsync();
                                    var JSONString = JsonConvert.DeserializeObject<string>(json);

                                    var vm = JsonConvert.DeserializeObject<List<NewsAndPromotionsVM>>(JSONString);
                                    if (vm.Count > 0)
                                    {
                                        var DeletedNewsLists = await App.Database.GetDeletedNewsListAsync();
                                        if (DeletedNewsLists.Count > 0)
                                        {
                                            foreach (var item in DeletedNewsLists)
                                            {
                                                var obj = vm.Where(x => x.Header == item.Header && x.Description == item.Description).ToList().FirstOrDefault();
                                                if (obj != null)
                                                {
                                                    vm.Remove(obj);
                                                }
                                            }
                                        }


                                        var oldNews = new List<NewsAndPromotionsVM>();
                                        var newNews = new List<NewsAndPromotionsVM>();
                                        oldNews = await App.Database.GetNewsAndPromotionsAsync();
                                        if (oldNews.Count > 0)
                                        {
                                            foreach (var item in vm)
                                            {
                                                var obj = oldNews.Where(x => x.Header == item.Header && x.Description == item.Description).ToList().FirstOrDefault();
                                                if (obj == null)
                                                {
                                                    var refNumber = DateTime.Now.ToString("yyMMddhhmmssfffffff");
                                                    item.RefNumber = refNumber;
                                                    ShowLocalNotification(100, item.Header, item.Description, "");
                                                    badgeCount = badgeCount + 1;
                                                    // Only newly saved items go into newNews, and that
                                                    // list replaces the displayed one.
                                                    newNews.Add(item);
                                                    await App.Database.SaveNewsAndPromotionsAsync(item);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            foreach (var item in vm)
                                            {
                                                var refNumber = DateTime.Now.ToString("yyMMddhhmmssfffffff");
                                                item.RefNumber = refNumber;
                                                ShowLocalNotification(100, item.Header, item.Description, "");
                                                badgeCount = vm.Count;
                                                newNews.Add(item);
                                                await App.Database.SaveNewsAndPromotionsAsync(item);
                                            }
                                        }

                                        // Fetched items that matched a cached row are not added to
                                        // newNews, so they are not in the list shown here.
                                        BindingClass.NewsAndPromotionsVMPage.NewsAndPromotionsVMs = newNews;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including a malformed reply or a database error during the save
                // loop, falls back to the cached items minus deleted ones.
                var news = await App.Database.GetNewsAndPromotionsAsync();
                if (news.Count > 0)
                {
                    var DeletedNewsLists = await App.Database.GetDeletedNewsListAsync();
                    if (DeletedNewsLists.Count > 0)
                    {
                        foreach (var item in DeletedNewsLists)
                        {
                            var obj = news.Where(x => x.Header == item.Header && x.Description == item.Description).ToList().FirstOrDefault();
                            if (obj != null)
                            {
                                news.Remove(obj);
                            }
                        }
                    }
                    BindingClass.NewsAndPromotionsVMPage.NewsAndPromotionsVMs = news;
                }
            }
        }

        /// <summary>
        /// Fills BindingClass.ContactUsVMPage.ContactUsVM from the cache, fetching from the server
        /// only when the cached table is empty; failures fall back to the cache.
        /// </summary>
        public static async Task GetContactUS()
        {
            try
            {
                // Offline, cached contact rows are shown; an empty cache leaves the page as it is.
                if (CheckConnectivity() == false)
                {
                    var contactUs = await App.Database.GetContactUsAsync();
                    if (contactUs.Count > 0)
                    {
                        BindingClass.ContactUsVMPage.ContactUsVM = contactUs;
                    }
                }
                else
                {
                    // Even online, cached rows win, so contact details already stored are not
                    // refreshed by this method.
                    var contactUs = await App.Database.GetContactUsAsync();
                    if (contactUs.Count > 0)
                    {
                        BindingClass.ContactUsVMPage.ContactUsVM = contactUs;
                    }
                    else
                    {
                        bool isRemoteReachable = await CrossConnectivity.Current.IsRemoteReachable(StaticVariables.ServerAddress, StaticVariables.port);
                        if (isRemoteReachable == true)
                        {
                            var responseMessage = await RestService.For<IRefitData>(StaticVariables.APILinkXPRT).GetContactUs();
                            if (responseMessage.StatusCode == HttpStatusCode.OK)
                            {
                                var json = await responseMessage.Content.ReadAsStringAsync();
                                var JSONString = JsonConvert.DeserializeObject<string>(json);

                                var contactUs1 = JsonConvert.DeserializeObject<List<ContactUsVM>>(JSONString);
                                // The table was found empty just above, so the fetched rows are
                                // saved without deleting old ones first.
                                await App.Database.BulkSaveContactUs(contactUs1);
                                BindingClass.ContactUsVMPage.ContactUsVM = contactUs1;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // On failure the cache is read again; the page is only changed when it has rows.
                var contactUs = await App.Database.GetContactUsAsync();
                if (contactUs.Count > 0)
                {
                    BindingClass.ContactUsVMPage.ContactUsVM = contactUs;
                }
            }
        }

        /// <summary>
        /// Loads forex rates into StaticVariables.LstRates, the local forex table and the forex
        /// screen. Every failure path hands over to AssignPersistantRates, which rebuilds the same
        /// outputs from the stored table.
        /// </summary>
        public static async Task GetRates()
        {
            try
            {
                if (CheckConnectivity() == false)
                {
                    // Offline, the rates stored by the last successful run are used.
                    await AssignPersistantRates();


                }
                else
                {
                    // The rates come from a different host than the other loaders, so that host is
                    // probed on port 80 rather than the shared port.
                    bool isRemoteReachable = await CrossConnectivity.Current.IsRemoteReachable(StaticVariables.ServerAddressR, 80);
                    if (isRemoteReachable == true)
                    {
                        // The device's current latitude and longitude are sent with the request,
                        // so StaticVariables.CurrentPosition must be set before this runs.
                        var responseMessage = await RestService.For<IRefitData>(StaticVariables.APILink).GetRates(StaticVariables.CurrentPosition.Latitude, StaticVariables.CurrentPosition.Longitude);
                        if (responseMessage.StatusCode == HttpStatusCode.OK)
                        {
                            var json = await responseMessage.Content.ReadAsStringAsync();
                            // Unlike the loaders on the other API, this body is decoded once,
                            // straight into Root.
                            var root = JsonConvert.DeserializeObject<Root>(json);

                            var rootObject = root.RootObject;

                            // Besides the HTTP status, the payload carries its own Code; anything
                            // other than 200 uses the stored rates.
                            if (rootObject.Code == 200)
                            {
                                var data = rootObject.Data;
                                var dateTime = data.Date_time.Trim();
                                var rates = data.Rates;
                                // A USD High of 0 is taken as unusable data, and the stored rates
                                // and their timestamp are used instead. If the list has no USD
                                // entry, FirstOrDefault returns null, the property access throws,
                                // and the catch below uses the stored rates.
                                if (Convert.ToDouble(rates.Where(x => x.Currency_code == "USD").ToList().FirstOrDefault().High) == 0)
                                {
                                    var forexRates = await App.Database.GetForexRatesDBModalsAsync();
                                    // When the store is empty the zero rates from the server are
                                    // kept and go through the steps below.
                                    if (forexRates.Count > 0)
                                    {
                                        // The timestamp shown comes from the first stored row;
                                        // each stored row carries the timestamp of the run that
                                        // saved it.
                                        dateTime = forexRates.FirstOrDefault().date_time;
                                        rates = forexRates.Select(x => new Rate
                                        {
                                            Currency_code = x.currency_code,
                                            Currency_name = x.currency_name,
                                            High = x.high.ToString(),
                                            Low = x.low.ToString(),
                                        }).ToList();
                                    }
                                }

                                StaticVariables.LstRates = rates;
                                // LstRates and rates are the same list, so PKR at 1/1 is added to
                                // both. That gives ConvertCurrencies a base currency, and PKR is
                                // also saved to the database and listed below. Stored rates reused
                                // above hold PKR already.
                                if (!rates.Any(x => x.Currency_code == "PKR"))
                                {
                                    StaticVariables.LstRates.Add(new Rate { Currency_code = "PKR", Currency_name = "Pakistani Rupee", High = "1", Low = "1" });
                                }

                                // Each rate is turned into a stored row with High and Low parsed
                                // to numbers and stamped with this run's timestamp.
                                var dbModal = new List<ForexRatesDBModal>();
                                foreach (var rate in rates)
                                {
                                    dbModal.Add(new ForexRatesDBModal()
                                    {
                                        currency_code = rate.Currency_code,
                                        currency_name = rate.Currency_name,
                                        high = Convert.ToDouble(rate.High),
                                        low = Convert.ToDouble(rate.Low),
                                        date_time = dateTime,
                                    });
                                }

                                // The table is emptied before the new rows are saved, so it holds
                                // only this run's rates. If the save fails, the catch calls
                                // AssignPersistantRates against the emptied table, which then
                                // changes nothing.
                                await App.Database.DeleteAllForexRates();
                                await App.Database.BulkSaveForexRates(dbModal);

                                var forexList = new List<ForexItem>();
                                // The screen shows the Low value for "Buying Rate" and High
                                // otherwise, formatted to two decimals: 279.5 becomes "279.50".
                                if (BindingClass.ForexRatesScreenVM.CurrencyType == "Buying Rate")
                                {

                                    forexList = rates.Select(x => new ForexItem
                                    {
                                        Name = x.Currency_name,
                                        Title = x.Currency_code,
                                        IconSource = x.Currency_code == "TRY" ? "TRYC" : x.Currency_code + ".png",
                                        Rate = string.Format("{0:0.00}", Convert.ToDouble(x.Low)),
                                    }).ToList();
                                }
                                else
                                {
                                    forexList = rates.Select(x => new ForexItem
                                    {
                                        Name = x.Currency_name,
                                        Title = x.Currency_code,
                                        IconSource = x.Currency_code == "TRY" ? "TRYC" : x.Currency_code + ".png",
                                        Rate = string.Format("{0:0.00}", Convert.ToDouble(x.High)),
                                    }).ToList();
                                }

                                // The join keeps only currencies whose code also appears among the
                                // user's selected items, in the order of the rate list; a code
                                // selected twice would appear twice.
                                var intersect = forexList.Join(
                                StaticVariables.LstSelectedForexITems, outerKeySelector => outerKeySelector.Title, innerKeySelector => innerKeySelector.Title, (outerKeySelector, innerKeySelector) => outerKeySelector).ToList();


                                BindingClass.ForexRatesScreenVM.DateTimeLastUpdated = dateTime;
                                BindingClass.ForexRatesScreenVM.ForexItems = intersect;
                                // The timer value is set back to 60 after each successful load.
                                StaticVariables.TimmerValue = 60;

                            }
                            else
                            {
                                // The payload code was not 200, so the stored rates are shown.
                                await AssignPersistantRates();
                            }
                        }
                        else
                        {
                            // A non-OK HTTP status also falls back to the stored rates.
                            await AssignPersistantRates();
                        }
                    }
                    else
                    {
                        // The rates host did not answer the probe, so the stored rates are shown.
                        await AssignPersistantRates();
                    }
                }
            }
            catch (Exception)
            {
                await AssignPersistantRates();
            }
        }

        /// <summary>
        /// Builds the HTML for four remittance-service information pages and assigns each to its
        /// view model. Each page wraps one fixed description in the same template, so nothing
        /// depends on network or stored data.
        /// </summary>
        public static void SetClientPagesWebViewSourcs()
        {
            string description = "Western Union is the leading money transfer company in the world. It operates from 500,000+ agent locations in more than 200 countries. Overseas Pakistanis can conveniently and quickly send money to their loved ones in Pakistan through Western Union global network. Beneficiaries in Pakistan can receive payments from their nearest QuanoVio branch.";

            // The template fixes the viewport width to the device with zoom limited to 1, and
            // justifies the body text in a sans-serif font. The description is inserted as-is,
            // with no HTML encoding.
            string HTMLData = "<html><head><meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'>" +
              "</head><body style='text-align:justify;font-family:sans-serif;'>" +
              string.Format("<p>{0}</p>", description) +
              "</body></html>";
            HtmlWebViewSource HtmlSource = new HtmlWebViewSource
            {
                Html = HTMLData
            };
            // Each view model gets a new HtmlWebViewSource rather than a changed shared one, since
            // the local variable is reassigned for the next page.
            BindingClass.westernUnionVM.HtmlSource = HtmlSource;

            description = "Ria is the third largest money transfer company in the world. It initiates money transfers through a network of agents worldwide. Ria serves customers in 149 countries through more than 350,000 locations. Beneficiaries in Pakistan can receive the payments sent through Ria from any QuanoVio branch.";

            HTMLData = "<html><head><meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'>" +
              "</head><body style='text-align:justify;font-family:sans-serif;'>" +
              string.Format("<p>{0}</p>", description) +
              "</body></html>";
            HtmlSource = new HtmlWebViewSource
            {
                Html = HTMLData
            };
            BindingClass.riaVM.HtmlSource = HtmlSource;

            description = "With approximately 350,000 agent locations in more than 200 countries around the world it is convenient to send and receive money with MoneyGram. Recipients can collect remittance sent through MoneyGram at all QuanoVio locations in Pakistan.";

            HTMLData = "<html><head><meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'>" +
              "</head><body style='text-align:justify;font-family:sans-serif;'>" +
              string.Format("<p>{0}</p>", description) +
              "</body></html>";
            HtmlSource = new HtmlWebViewSource
            {
                Html = HTMLData
            };
            BindingClass.moneyGramVM.HtmlSource = HtmlSource;

            description = "QuanoVio in partnership with the world's second largest money transfer company, MoneyGram, offers outbound remittance services to its valued customers. Money can be sent to a friend or family member abroad through MoneyGram Cash-on-Counter service. Beneficiaries living in 149 countries can receive the payments sent from Pakistan. For sending money to your loved ones abroad, please visit the nearest QuanoVio branch. ";

            HTMLData = "<html><head><meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'>" +
              "</head><body style='text-align:justify;font-family:sans-serif;'>" +
              string.Format("<p>{0}</p>", description) +
              "</body></html>";
            HtmlSource = new HtmlWebViewSource
            {
                Html = HTMLData
            };
            BindingClass.MoneyGramOutwardVM.HtmlSource = HtmlSource;

        }

        /// <summary>
        /// Builds the HTML for the five static service pages and assigns them to their view models;
        /// the remittance-sending page gets two sources, one for the introduction and one for the
        /// list of uses.
        /// </summary>
        public static void SetStaticPagesViews()
        {
            var keyPoints = "Customers can now enjoy the fast, convenient and reliable services of QuanoVio for various branchless banking facilities which include.";
            // List items are plain HTML strings joined into an ordered list that is left-aligned
            // while the paragraph above stays justified.
            var Points = "<li>Utilities, phone and internet bill payments.</li>" +
                        "<li>Domestic money transfer.</li>" +
                        "<li>Deposit money instantly into any bank account in Pakistan.</li>" +
                        "<li>Donations to well-known charitable organizations.</li>" +
                        "<li>Loan repayments to micro-finance banks and other financial institutions.</li>";
            var HTMLData = "<html><head><meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'>" +
              "</head><body style='text-align:justify;font-family:sans-serif;'>" +
              string.Format("<p>{0}</p>", keyPoints) +
              "<ol style='text-align:left;'>" + Points + "</ol>" +
              "</body></html>";
            HtmlWebViewSource HtmlSource = new HtmlWebViewSource
            {
                Html = HTMLData
            };
            BindingClass.BranchlessBankingVM.HtmlSource = HtmlSource;

            keyPoints = "The Pakistanis living abroad regularly send money to their loved ones in Pakistan to cater their expenses. QuanoVio Exchange takes every possible step to ensure that the funds sent are readily transferred to their family members hassle-free.";
            // The receiving page is made of two paragraphs, each inserted through its own format
            // call.
            var keyPoints1 = "Beneficiary can receive the money by visiting the nearest QuanoVio branch along with original CNIC, its photocopy, and reference number given by the sender.";
            HTMLData = "<html><head><meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'>" +
              "</head><body style='text-align:justify;font-family:sans-serif;'>" +
              string.Format("<p>{0}</p>", keyPoints) +
              string.Format("<p>{0}</p>", keyPoints1) +
              "</body></html>";
            HtmlSource = new HtmlWebViewSource
            {
                Html = HTMLData
            };
            BindingClass.ReceiveRemittanceVM.HtmlSource = HtmlSource;


            keyPoints = "People frequently need to send and receive money from one country to another. QuanoVio offers several fast, convenient and easy to use means of remitting money abroad. These include:";
            HTMLData = "<html><head><meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'>" +
              "</head><body style='text-align:justify;font-family:sans-serif;'>" +
              string.Format("<p>{0}</p>", keyPoints) +
              "</body></html>";

            // The second document for the sending page uses a label and an unordered list instead
            // of a paragraph and is assigned to HtmlSource1.
            var HTMLData1 = "<html><head><meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'>" +
              "</head><body style='text-align:justify;font-family:sans-serif;'>" +
              string.Format("<label>{0}</label>", "Most frequent uses of outward remittance are: ") +
              "<ul style='text-align:left;'><li>Payment to a friend or relative</li><li>International education fee payments</li><li>Medical expenses abroad</li><li>Immigration fee</li><li>Franchise fee</li>" +
              "<li>Consultancy fee, etc.</li>" +
              "</ul>" +
              "</body></html>";
            HtmlSource = new HtmlWebViewSource
            {
                Html = HTMLData
            };
            BindingClass.SendRemittancVM.HtmlSource = HtmlSource;
            HtmlSource = new HtmlWebViewSource
            {
                Html = HTMLData1
            };
            BindingClass.SendRemittancVM.HtmlSource1 = HtmlSource;

            keyPoints = "Telegraphic Transfer is one of the fastest means of remitting funds overseas. QuanoVio makes sure that your payment is transferred in a secure and swift manner. Money is transferred into the beneficiary's bank account within 2-3 working days.";

            // The transfer page adds headings and two bulleted lists of required sender and
            // beneficiary details, with inline margins to tighten spacing.
            HTMLData = "<html><head><meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'>" +
              "</head><body style='text-align:justify;font-family:sans-serif;'>" +
              string.Format("<p>{0}</p>", keyPoints) +
              "<h2>Required Details:</h2><h4 style='margin: 5px;'>Sender:</h4>" +
              "<ul style='text-align:left;margin:0px'>" +
              "<li>Full Name</li>" +
              "<li>CNIC Copy</li>" +
              "<li>Phone Number</li>" +
              "</ul>" +
              "<h4 style='margin: 15px 0px 5px 5px;'>Beneficiary:</h4>" +
              "<ul style='text-align:left;margin:0px;'>" +
              "<li>Evidence for the purpose of remittance.</li>" +
              "<li>Beneficiary Name</li>" +
              "<li>Account Number</li>" +
              "<li>Swift Code</li>" +
              "<li>IBN/Sort Code/BSB/ABA/Routing Number/Transit Number</li>" +
              "</ul>" +
              "</body></html>";
            HtmlSource = new HtmlWebViewSource
            {
                Html = HTMLData
            };
            BindingClass.TelegraphicTransferVM.HtmlSource = HtmlSource;

            keyPoints = "Demand Draft is a physical mode of money transfer. It is beneficial for the sender to make a bank draft because it is secure and can only be credited to the specified beneficiary's bank account.";
            // The draft page uses the same layout as the transfer page, with a shorter beneficiary
            // list.
            HTMLData = "<html><head><meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'>" +
              "</head><body style='text-align:justify;font-family:sans-serif;'>" +
              string.Format("<p>{0}</p>", keyPoints) +
              "<h2>Required Details:</h2><h4 style='margin: 5px;'>Sender:</h4>" +
              "<ul style='text-align:left;margin:0px'>" +
              "<li>Full Name</li>" +
              "<li>CNIC Copy</li>" +
              "<li>Phone Number</li>" +
              "</ul>" +
              "<h4 style='margin: 15px 0px 5px 5px;'>Beneficiary:</h4>" +
              "<ul style='text-align:left;margin:0px'>" +
              "<li>Evidence for the purpose of remittance.</li>" +
              "<li>Original CNIC/Passport along with its copy.</li>" +
              "</ul>" +
              "</body></html>";
            HtmlSource = new HtmlWebViewSource
            {
                Html = HTMLData
            };
            BindingClass.DemandDraftVM.HtmlSource = HtmlSource;

        }

        /// <summary>
        /// Rebuilds the forex screen and StaticVariables.LstRates from the stored forex table. With
        /// an empty table nothing is changed, so the screen and LstRates keep whatever they held.
        /// </summary>
        public static async Task AssignPersistantRates()
        {
            var forexRates = await App.Database.GetForexRatesDBModalsAsync();
            if (forexRates.Count > 0)
            {
                var forexList = new List<ForexItem>();
                // Same Low-for-buying, High-otherwise rule and icon naming as GetRates, applied to
                // the stored numeric values, which are formatted directly to two decimals.
                if (BindingClass.ForexRatesScreenVM.CurrencyType == "Buying Rate")
                {

                    forexList = forexRates.Select(x => new ForexItem
                    {
                        Name = x.currency_name,
                        Title = x.currency_code,
                        IconSource = x.currency_code == "TRY" ? "TRYC" : x.currency_code + ".png",
                        Rate = string.Format("{0:0.00}", x.low),
                    }).ToList();
                }
                else
                {
                    forexList = forexRates.Select(x => new ForexItem
                    {
                        Name = x.currency_name,
                        Title = x.currency_code,
                        IconSource = x.currency_code == "TRY" ? "TRYC" : x.currency_code + ".png",
                        Rate = string.Format("{0:0.00}", x.high),
                    }).ToList();
                }


                // LstRates is replaced with string rates built from the stored numbers, so the
                // converters see the same values as the screen. PKR is present only if GetRates
                // saved it.
                StaticVariables.LstRates = forexRates.Select(x => new Rate
                {
                    Currency_code = x.currency_code,
                    Currency_name = x.currency_name,
                    High = x.high.ToString(),
                    Low = x.low.ToString(),
                }).ToList();

                // Only the user's selected currencies are shown, matched by code as in GetRates.
                var intersect = forexList.Join(
                    StaticVariables.LstSelectedForexITems, outerKeySelector => outerKeySelector.Title, innerKeySelector => innerKeySelector.Title, (outerKeySelector, innerKeySelector) => outerKeySelector).ToList();

                BindingClass.ForexRatesScreenVM.ForexItems = intersect;
                // The shown timestamp comes from the first stored row.
                BindingClass.ForexRatesScreenVM.DateTimeLastUpdated = forexRates.FirstOrDefault().date_time;


                StaticVariables.TimmerValue = 60;
            }
        }

        /// <summary>
        /// Reports only whether the device has a network; callers that need the server also probe
        /// it with IsRemoteReachable.
        /// </summary>
        public static bool CheckConnectivity()
        {
            return CrossConnectivity.Current.IsConnected;
        }

        /// <summary>
        /// Shows one local notification. Any exception from the notification library is caught and
        /// dropped, so a failed notification cannot interrupt the news loop that calls this.
        /// </summary>
        private static void ShowLocalNotification(int id, string title, string description, string returningData)
        {
            try
            {
                var notification = new NotificationRequest
                {
                    NotificationId = id,

                    Title = title,
                    Description = description,
                    ReturningData = returningData
                };
                NotificationCenter.Current.Show(notification);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deletes a displayed news item. Being async void, the caller cannot await it, and the
        /// list is refreshed only after the awaited steps finish.
        /// </summary>
        public static async void DeleteLocalNews(string header, string description)
        {
            // The item is found in the currently displayed list by Header and Description; if none
            // matches, nothing is saved or deleted.
            var obj = BindingClass.NewsAndPromotionsVMPage.NewsAndPromotionsVMs.Where(x => x.Header == header && x.Description == description).ToList().FirstOrDefault();
            if (obj != null)
            {
                var deletedNewsList = new DeletedNewsList() { Description = description, Header = header};
                // The marker is saved before the row is deleted; GetNewsAndPromotions filters
                // fetched and cached items against these markers, so the item does not come back
                // on a later fetch.
                await App.Database.SaveDeletedNewsListAsync(deletedNewsList);
                await App.Database.DeleteNewsAndPromotionsAsync(obj.RefNumber);
                // Reloading without force reads the cache, now without the deleted row, and
                // filters it against the markers.
                await GetNewsAndPromotions(false);
            }
        }
        /// <summary>
        /// Fills BindingClass.MyOrdesVM.OrderUserVMs for the first registered user, and only if
        /// that user is active; with no user or an inactive one the list is left unchanged.
        /// </summary>
        public static async Task GetUserOrders(bool forceUpdate)
        {
            try
            {
                var user = await App.Database.GetRegisterUser();
                if (user.Count > 0)
                {
                    var registeredUser = user.FirstOrDefault();

                    if (registeredUser.IsActive == true)
                    {
                        // Offline, the cached orders are shown, converted to list rows.
                        if (CheckConnectivity() == false)
                        {
                            var oldOrders = await App.Database.GetOrdersListAsync();

                            BindingClass.MyOrdesVM.OrderUserVMs = AssignUsersOrderDataToVM(oldOrders);
                        }
                        else
                        {
                            if (forceUpdate == true)
                            {
                                var isRemoteReachable = await CrossConnectivity.Current.IsRemoteReachable(StaticVariables.ServerAddress, StaticVariables.port);
                                if (isRemoteReachable == true)
                                {
                                    // Orders are requested by the user's phone number and CNIC.
                                    var responseMessage = await RestService.For<IRefitData>(StaticVariables.APILinkXPRT).GetOrder(registeredUser.PhoneNumber, registeredUser.CNIC);
                                    if (responseMessage.StatusCode == HttpStatusCode.OK)
                                    {
                                        var json = await responseMessage.Content.ReadAsStringAsync();
                                        var JSONString = JsonConvert.DeserializeObject<string>(json);

                                        var orderUserVMs = JsonConvert.DeserializeObject<List<OrderUserVM>>(JSONString);
                                        // An empty server list leaves the cache and the displayed
                                        // orders as they were.
                                        if (orderUserVMs.Count > 0)
                                        {
                                            // The order table is dropped and recreated before
                                            // saving, so it holds only this fetch's orders.
                                            await App.Database.DropAndCreateOrderUserVM();
                                            await App.Database.BulkSaveOrderAsync(orderUserVMs);

                                            BindingClass.MyOrdesVM.OrderUserVMs = AssignUsersOrderDataToVM(orderUserVMs);

                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Without forceUpdate, cached orders are shown when there are any;
                                // the server is only asked when the cache is empty.
                                var userOrders = await App.Database.GetOrdersListAsync();
                                if (userOrders.Count > 0)
                                {
                                    BindingClass.MyOrdesVM.OrderUserVMs = AssignUsersOrderDataToVM(userOrders);
                                }
                                else
                                {
                                    var isRemoteReachable = await CrossConnectivity.Current.IsRemoteReachable(StaticVariables.ServerAddress, StaticVariables.port);
                                    if (isRemoteReachable == true)
                                    {
                                        var responseMessage = await RestService.For<IRefitData>(StaticVariables.APILinkXPRT).GetOrder(registeredUser.PhoneNumber, registeredUser.CNIC);
                                        if (responseMessage.StatusCode == HttpStatusCode.OK)
                                        {
                                            var json = await responseMessage.Content.ReadAsStringAsync();
                                            var JSONString = JsonConvert.DeserializeObject<string>(json);

                                            var orderUserVMs = JsonConvert.DeserializeObject<List<OrderUserVM>>(JSONString);
                                            if (orderUserVMs.Count > 0)
                                            {
                                                await App.Database.DropAndCreateOrderUserVM();
                                                await App.Database.BulkSaveOrderAsync(orderUserVMs);

                                                BindingClass.MyOrdesVM.OrderUserVMs = AssignUsersOrderDataToVM(orderUserVMs);

                                            }
                                        }
                                    }
                                }



                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure shows the cached orders; unlike the earlier paths, this runs even
                // when no user is registered.
                var oldOrders = await App.Database.GetOrdersListAsync();
                BindingClass.MyOrdesVM.OrderUserVMs = AssignUsersOrderDataToVM(oldOrders);

            }
        }

        /// <summary>
        /// Converts stored or fetched orders into display rows. An empty list gives an empty
        /// result.
        /// </summary>
        public static List<MyOrderListView> AssignUsersOrderDataToVM(List<OrderUserVM> orderUserVMs)
        {

            var myOrderListViews = new List<MyOrderListView>();
            if (orderUserVMs.Count > 0)
            {
                for (int i = 0; i < orderUserVMs.Count; i++)
                {
                    var item = orderUserVMs[i];
                    // Row colour follows status: "Pending" red, "In Progress" orange, "Completed"
                    // green, any other status black.
                    var colour = "Black";
                    if (item.Status == "Pending")
                    {
                        colour = "Red";
                    }
                    else if (item.Status == "In Progress")
                    {
                        colour = "Orange";
                    }
                    else if (item.Status == "Completed")
                    {
                        colour = "Green";
                    }

                    string orderType;
                    // Any product other than the two FC types and Demand Draft is labelled
                    // Telegraphic Transfer.
                    if(item.ProductOrdered == "FC Buying")
                    {
                        orderType = "FC Buying";
                    }
                    else if(item.ProductOrdered == "FC Selling")
                    {
                        orderType = "FC Selling";
                    }
                    else if(item.ProductOrdered == "Demand Draft")
                    {
                        orderType = "Demand Draft";
                    }
                    else
                    {
                        orderType = "Telegraphic Transfer";
                    }

                    // Amounts and UID are turned into text, the created time is split into a
                    // long-month date and a 12-hour time with an AM/PM designator: 14:30 becomes
                    // "02:30 PM".
                    var liveOrder = new MyOrderListView()
                    {
                        Amount = item.Amount.ToString(),
                        Amount_get_pay = item.Amount_get_pay.ToString(),
                        Currency = item.Currency,
                        Status = item.Status,
                        PreferredBranch = item.preferredBranch,
                        OrderNo = item.UID.ToString(),
                        Comments = item.comments,
                        Date = item.CreatedDateTime.ToString("MMMM dd yyyy"),
                        Time = item.CreatedDateTime.ToString("hh:mm tt"),
                        OrderBackground = colour,
                        OrderType = orderType
                    };
                    myOrderListViews.Add(liveOrder);
                }
            }


            return myOrderListViews;

        }

        /// <summary>
        /// Sets each branch's NameAndDistance from BindingClass.BranchLocatorVMs. With a known
        /// position it appends the distance in kilometres; otherwise it uses the bare branch name.
        /// </summary>
        public static void AddDistanceInName()
        {
            // A position with latitude or longitude exactly 0 is treated as unknown, and distances
            // are skipped.
            if (StaticVariables.CurrentPosition.Latitude != 0 && StaticVariables.CurrentPosition.Longitude != 0)
            {
                for (int i = 0; i < BindingClass.BranchLocatorVMs.Count; i++)
                {
                    var item = BindingClass.BranchLocatorVMs[i];
                    var distance = DistanceBetweenLocations(StaticVariables.CurrentPosition.Latitude, StaticVariables.CurrentPosition.Longitude, Convert.ToDouble(item.Lattitude), Convert.ToDouble(item.Longitude), 'K');
                    // "N2" gives two decimals with group separators: 12.345 becomes "12.35" and
                    // 1234.5 becomes "1,234.50", shown as "Name( 12.35 Km. )".
                    var roundOff = string.Format("{0:N2}", distance);
                    BindingClass.BranchLocatorVMs[i].NameAndDistance = item.BranchName + "( " + roundOff + " Km. )";
                }
            }
            else
            {
                for (int i = 0; i < BindingClass.BranchLocatorVMs.Count; i++)
                {
                    var item = BindingClass.BranchLocatorVMs[i];
                    BindingClass.BranchLocatorVMs[i].NameAndDistance = item.BranchName;
                }
            }
        }

        /// <summary>
        /// Computes the great-circle distance with the spherical law of cosines. The unit 'K' gives
        /// kilometres, 'N' nautical miles, and any other character statute miles.
        /// </summary>
        public static double DistanceBetweenLocations(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            // Identical points return 0 at once, without evaluating the formula.
            if ((lat1 == lat2) && (lon1 == lon2))
            {
                return 0;
            }
            else
            {
                double theta = lon1 - lon2;
                // This is the cosine of the central angle between the two points.
                double dist = Math.Sin(Deg2rad(lat1)) * Math.Sin(Deg2rad(lat2)) + Math.Cos(Deg2rad(lat1)) * Math.Cos(Deg2rad(lat2)) * Math.Cos(Deg2rad(theta));
                dist = Math.Acos(dist);
                dist = Rad2deg(dist);
                // Each degree of arc is 60 nautical miles, and 1.1515 converts them to statute
                // miles. Two points on the equator one degree of longitude apart give an angle of
                // 1 degree, so 60 * 1.1515 = 69.09 miles.
                dist = dist * 60 * 1.1515;
                if (unit == 'K')
                {
                    // 1.609344 km per mile: the 69.09 miles of the example become about 111.19 km.
                    dist = dist * 1.609344;
                }
                else if (unit == 'N')
                {
                    // 0.8684 nautical miles per statute mile: the same 69.09 miles become about 60
                    // nautical miles.
                    dist = dist * 0.8684;
                }
                return (dist);
            }
        }

        private static double Deg2rad(double deg)
        {
            // Multiplies by pi over 180: 180 degrees gives pi.
            return (deg * Math.PI / 180.0);
        }
        private static double Rad2deg(double rad)
        {
            // Inverse of Deg2rad: pi gives 180 degrees.
            return (rad / Math.PI * 180.0);
        }

        /// <summary>
        /// Replaces the stored draft and transfer charges with the server's list when online. It
        /// needs only a network, with no reachability probe, and every failure is swallowed so the
        /// stored charges stay as they were.
        /// </summary>
        public static async Task DDTTCharges()
        {
            if (CheckConnectivity() == true)
            {
                try
                {
                    var responseMessage = await RestService.For<IRefitData>(StaticVariables.APILinkXPRT).GetCharges();
                    if (responseMessage.StatusCode == HttpStatusCode.OK)
                    {
                        var json = await responseMessage.Content.ReadAsStringAsync();

                        // This endpoint's body is decoded once, straight into the list.
                        var chargesList = JsonConvert.DeserializeObject<List<DDTTCharges>>(json);
                        // An empty list keeps the stored charges; otherwise the table is emptied
                        // and refilled with the new rows.
                        if (chargesList.Count > 0)
                        {
                            await App.Database.DeleteAllDDTTcharges();
                            await App.Database.BulkSaveDDTTcharges(chargesList);

                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Replaces the stored draft and transfer rates that ConvertPlaceOrderCurrencyAsync reads,
        /// on the same terms as DDTTCharges: network only, single decoding, and failures swallowed.
        /// </summary>
        public static async Task DDTTRates()
        {
            if (CheckConnectivity() == true)
            {
                try
                {
                    var responseMessage = await RestService.For<IRefitData>(StaticVariables.APILinkXPRT).GetDDTTRates();
                    if (responseMessage.StatusCode == HttpStatusCode.OK)
                    {
                        var json = await responseMessage.Content.ReadAsStringAsync();

                        var ddttratesList = JsonConvert.DeserializeObject<List<DDTTRates>>(json);
                        // An empty list keeps the stored rates; otherwise the table is emptied and
                        // refilled.
                        if (ddttratesList.Count > 0)
                        {
                            await App.Database.DeleteAllDDTTrates();
                            await App.Database.BulkSaveDDTTrates(ddttratesList);

                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
