/*
 * Runs the order-creation page. On each appearance it builds a new CreateOrderVM and stores it in
 * the shared BindingClass.CreateOrderVM slot, which the submit handler reads back. A background
 * check then confirms a stored user who is not yet active against the server. If confirmation is
 * missing or the server can't be reached, the app goes back to MainPage. Tap handlers open popups
 * for product, currency, charges type and branch, and text changes run currency conversion through
 * MethodUtil. Button_Clicked validates the form, checks connectivity, looks up charges in the
 * local database, posts the order through a Refit client and saves the returned order locally
 * before resetting to MainPage.
 */
using QuanoVio.UserModModals;
using QuanoVio.UserModViews.PopupModals;
using QuanoVio.Utilities;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Refit;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateOrder : ContentPage
    {
        /// <summary>
        /// Only builds the XAML-defined controls; the view model is created per appearance in
        /// OnAppearing, not here.
        /// </summary>
        public CreateOrder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs every time the page is shown, so each visit starts from a new CreateOrderVM,
        /// replacing whatever a previous visit left in BindingClass.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
            // The instance goes into BindingClass before it becomes the BindingContext, so
            // Button_Clicked, which reads BindingClass.CreateOrderVM, works on the same object the
            // page is bound to.
            BindingClass.CreateOrderVM = new CreateOrderVM();
            // CheckForUserActive is async void and not awaited: it runs synchronously only up to
            // its first incomplete await. The binding and HideLoading below can therefore happen
            // while its database and network calls are still in progress.
            CheckForUserActive();
            BindingContext = BindingClass.CreateOrderVM;
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Gate for users stored locally but not yet confirmed. With no stored user, or a user
        /// already marked active, the page is left alone. Otherwise the server record is fetched by
        /// phone number and CNIC, and any outcome other than an active server record shows an alert
        /// and replaces the app's root page with MainPage. Exceptions are caught and ignored,
        /// leaving the user on this page.
        /// </summary>
        private async void CheckForUserActive()
        {
            try
            {
                List<RegisterUser> objUsers = await App.Database.GetRegisterUser();
                if (objUsers.Count > 0)
                {
                    // Only the first stored user is checked; the Count > 0 test above guarantees
                    // it is not null.
                    var getUser = objUsers.FirstOrDefault();
                    if (getUser.IsActive == false)
                    {
                        // Two-stage check: device connectivity first, then whether the server host
                        // and port answer within 5000 ms.
                        if (MethodUtil.CheckConnectivity() == true)
                        {
                            if (await CrossConnectivity.Current.IsRemoteReachable
                                (StaticVariables.ServerAddress, StaticVariables.port, 5000))
                            {
                                // RestService.For builds a fresh Refit client for IRefitData
                                // against StaticVariables.APILinkXPRT on each call.
                                var responseResult = await RestService.For<IRefitData>
                                    (StaticVariables.APILinkXPRT).GetRegisterUserByPhoneAndCNIC
                                    (getUser.PhoneNumber, getUser.CNIC);
                                if (responseResult.StatusCode == HttpStatusCode.OK)
                                {
                                    string Content = await responseResult.Content.ReadAsStringAsync();

                                    // The response body is a JSON string literal whose text is
                                    // itself JSON, so it is deserialized twice: first to a string,
                                    // then from that string to RegisterUser.
                                    var user = JsonConvert.DeserializeObject<RegisterUser>(JsonConvert.DeserializeObject<string>(Content));
                                    if (user.IsActive == false)
                                    {
                                        await DisplayAlert("Alert!", "Please wait for registration confirmation.", "Ok");
                                        // Setting Application.Current.MainPage replaces the whole
                                        // navigation stack, so the user cannot navigate back to
                                        // this page.
                                        Application.Current.MainPage = new NavigationPage(new MainPage())
                                        {
                                            BarBackgroundColor = Color.FromHex("#ff054ca1"),
                                            BackgroundColor = Color.White,
                                            BarTextColor = Color.White
                                        };
                                    }
                                    else
                                    {
                                        // Only IsActive is copied onto the local record before
                                        // saving, so the other local fields are kept and later
                                        // visits skip the network check.
                                        getUser.IsActive = user.IsActive;
                                        await App.Database.SaveRegisterUserAsync(getUser);
                                    }
                                }
                                else
                                {
                                    // Any status other than 200 is reported as maintenance,
                                    // whatever the actual code.
                                    await DisplayAlert("Alert!", "Service is under maintenance. Please try later", "Ok");
                                    Application.Current.MainPage = new NavigationPage(new MainPage())
                                    {
                                        BarBackgroundColor = Color.FromHex("#ff054ca1"),
                                        BackgroundColor = Color.White,
                                        BarTextColor = Color.White
                                    };
                                }
                            }
                            else
                            {
                                await DisplayAlert("Alert!", "Internet connection is weak.", "Ok");
                                Application.Current.MainPage = new NavigationPage(new MainPage())
                                {
                                    BarBackgroundColor = Color.FromHex("#ff054ca1"),
                                    BackgroundColor = Color.White,
                                    BarTextColor = Color.White
                                };
                            }
                        }
                        else
                        {
                            await DisplayAlert("Alert!", "No internet connection.", "Ok");
                            Application.Current.MainPage = new NavigationPage(new MainPage())
                            {
                                BarBackgroundColor = Color.FromHex("#ff054ca1"),
                                BackgroundColor = Color.White,
                                BarTextColor = Color.White
                            };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Opens the currency popup; any exception from pushing it is caught and ignored.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                await PopupNavigation.Instance.PushAsync(new ProductCurrenciesPopup());
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Opens the charges-type popup, with the same ignored exceptions.
        /// </summary>
        private async void TapGestureRecognizer_Tapped2(object sender, EventArgs e)
        {
            try
            {
                await PopupNavigation.Instance.PushAsync(new ChargesType());
            }
            catch (Exception ex) { }
        }

        private void Entry_Focused(object sender, FocusEventArgs e)
        {
        }

        private void Entry_Focused_1(object sender, FocusEventArgs e)
        {
        }

        /// <summary>
        /// Submits an order. Validation runs from outer to inner: amount, branch, converted amount,
        /// connectivity, then registered user. Each failed stage shows its own alert and sends
        /// nothing. The loading dialog opened here is closed in finally.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
            try
            {
                // Accepts any non-null, non-empty Amount. A zero amount passes here and is
                // rejected later, just before the charges lookup.
                if (!string.IsNullOrEmpty(BindingClass.CreateOrderVM.Amount) || BindingClass.CreateOrderVM.Amount == "0")
                {
                    // SelectedBranch still holding the text "Your Preferred Branch *" is treated
                    // as no branch chosen.
                    if (BindingClass.CreateOrderVM.SelectedBranch != "Your Preferred Branch *")
                    {
                        if (!(BindingClass.CreateOrderVM.AmountYouWillGet == "Amount you will pay" || BindingClass.CreateOrderVM.AmountYouWillGet == "Amount you will get"))
                        {
                            if (MethodUtil.CheckConnectivity() == true)
                            {
                                // Same reachability probe as in CheckForUserActive: server address
                                // and port, 5000 ms timeout.
                                if (await CrossConnectivity.Current.IsRemoteReachable(StaticVariables.ServerAddress, StaticVariables.port, 5000))
                                {
                                    string charges = null;
                                    List<RegisterUser> objUsers = await App.Database.GetRegisterUser();
                                    // Ordering needs a locally stored registered user; without
                                    // one, the else branch offers to open CreateUser.
                                    if (objUsers.Count > 0)
                                    {
                                        var grabCharges = await App.Database.GetDDTTchargesListAsync();
                                        // Charges rows are pre-filtered to PriceType 3 and Status
                                        // true. FK_ChargesType 1 feeds the Educational case and 2
                                        // every other charges type.
                                        var grabChargesE = grabCharges.Where(x => x.PriceType == 3 && x.FK_ChargesType == 1 && x.Status == true).ToList();
                                        var grabChargesP = grabCharges.Where(x => x.PriceType == 3 && x.FK_ChargesType == 2 && x.Status == true).ToList();
                                        // An amount of exactly "0" stops here with the "Please
                                        // enter amount" alert.
                                        if (BindingClass.CreateOrderVM.Amount != "" && BindingClass.CreateOrderVM.Amount != "0")
                                        {
                                            // Charges are looked up only for Telegraphic Transfer.
                                            // Demand Draft sets them to null explicitly, and any
                                            // other product also leaves them null.
                                            if (BindingClass.CreateOrderVM.SelectedProduct == "Telegraphic Transfer")
                                            {
                                                if (BindingClass.CreateOrderVM.SelectedChargesType == "Educational")
                                                {
                                                    // Each row whose CurrencyCode equals TitleCurrency
                                                    // overwrites the previous match, so with several
                                                    // matches the last one wins. With none, charges
                                                    // stays null and the order is posted without
                                                    // charges. For example, USD rows with charges 10
                                                    // then 15 and TitleCurrency USD give charges "15".
                                                    foreach (var ch in grabChargesE)
                                                    {
                                                        if (ch.CurrencyCode == BindingClass.CreateOrderVM.TitleCurrency)
                                                        {
                                                            BindingClass.CreateOrderVM.ChargesAmountE = Convert.ToString(ch.Charges);
                                                            charges = BindingClass.CreateOrderVM.ChargesAmountE;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Same scan for every charges type other than
                                                    // Educational, writing ChargesAmountP instead of
                                                    // ChargesAmountE.
                                                    foreach (var ch in grabChargesP)
                                                    {
                                                        if (ch.CurrencyCode == BindingClass.CreateOrderVM.TitleCurrency)
                                                        {
                                                            BindingClass.CreateOrderVM.ChargesAmountP = Convert.ToString(ch.Charges);
                                                            charges = BindingClass.CreateOrderVM.ChargesAmountP;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (BindingClass.CreateOrderVM.SelectedProduct == "Demand Draft")
                                            {
                                                charges = null;
                                            }
                                            // objUsers.Count > 0 was checked above, so
                                            // registeredUser is never null here.
                                            var registeredUser = objUsers.FirstOrDefault();
                                            OrderUserVM order = new OrderUserVM
                                            {
                                                Amount = Convert.ToDouble(BindingClass.CreateOrderVM.Amount),
                                                Amount_get_pay = Convert.ToDouble(BindingClass.CreateOrderVM.AmountYouWillGet),
                                                comments = BindingClass.CreateOrderVM.Comments,
                                                Status = "Pending",
                                                Charges = charges,
                                                CreatedDateTime = DateTime.Now,
                                                Order_ExpiryTime = DateTime.Now.AddHours(1),
                                                Currency = BindingClass.CreateOrderVM.TitleCurrency,
                                                preferredBranch = BindingClass.CreateOrderVM.SelectedBranch,
                                                ProductOrdered = BindingClass.CreateOrderVM.SelectedProduct,
                                                Client_Name = registeredUser.FirstName + " " + registeredUser.LastName,
                                                CNIC = registeredUser.CNIC,
                                                phoneNumber = registeredUser.PhoneNumber

                                            };
                                            // Posts through a new Refit client, just like the user
                                            // lookup.
                                            var responseResult = await RestService.For<IRefitData>
                                                        (StaticVariables.APILinkXPRT).PostOrder(order);

                                            if (responseResult.StatusCode == HttpStatusCode.OK)
                                            {
                                                string Content = await responseResult.Content.ReadAsStringAsync();
                                                // Same double deserialization as the user lookup.
                                                // The server's returned order, not the locally built
                                                // one, is what SaveOrderAsync stores.
                                                var valOrder = JsonConvert.DeserializeObject<OrderUserVM>(JsonConvert.DeserializeObject<string>(Content));
                                                if (valOrder != null)
                                                {
                                                    // Loading is hidden before the success alert so the
                                                    // dialog does not sit over it; finally hides it
                                                    // again afterwards.
                                                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                                                    await App.Database.SaveOrderAsync(valOrder);
                                                    await DisplayAlert("Success!", "Your order is placed. You will be contacted soon.", "Ok");
                                                    // Resets the root to MainPage after a successful
                                                    // order, discarding this page and the navigation
                                                    // stack.
                                                    Application.Current.MainPage = new NavigationPage(new MainPage())
                                                    {
                                                        BarBackgroundColor = Color.FromHex("#ff054ca1"),
                                                        BackgroundColor = Color.White,
                                                        BarTextColor = Color.White
                                                    };
                                                }
                                                else
                                                {
                                                    // A 200 response whose body deserializes to null is
                                                    // reported with this connection message and leaves
                                                    // the form filled in.
                                                    await DisplayAlert("Alert!", "Your internet is not working properly. Please contact the Administrator if this problem persists.", "Ok");
                                                }
                                            }
                                            else
                                            {
                                                // Non-200 responses keep the user on the page so the
                                                // order can be retried.
                                                await DisplayAlert("Alert!", "Service is under maintenance.", "Ok");
                                            }
                                        }
                                        else
                                        {
                                            await DisplayAlert("Alert!", "Please enter amount to proceed.", "Ok");
                                        }
                                    }
                                    else
                                    {
                                        // Shown when no registered user is stored. CreateUser is
                                        // pushed onto this page's navigation stack only if the
                                        // user picks Create Account.
                                        bool result = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(new Acr.UserDialogs.ConfirmConfig
                                        {
                                            Title = "Registration Required!",
                                            Message = "An account is required to use this feature.",
                                            OkText = "Create Account",
                                            CancelText = "Cancel"
                                        });
                                        if (result)
                                        {
                                            await this.Navigation.PushAsync(new CreateUser());
                                        }
                                    }
                                }
                                else
                                {
                                    // Device reports connectivity but the server did not answer
                                    // within the 5000 ms probe.
                                    await DisplayAlert("Alert!", "Weak internet connection", "Ok");
                                }
                            }
                            else
                            {
                                await DisplayAlert("Alert!", "No internet connection.", "Ok");
                            }
                        }
                        else
                        {
                            await DisplayAlert("Alert!", "Please provide complete information.", "Ok");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Alert!", "Please provide complete information.", "Ok");
                    }
                }
                else
                {
                    // Reached when Amount is null or empty.
                    await DisplayAlert("Alert!", "Please provide complete information.", "Ok");
                }
            }
            catch (Exception ex)
            {
                // Catches parse, database and network exceptions from any stage above; loading is
                // hidden before the generic alert appears.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                await DisplayAlert("Alert!", "Something went wrong. Try again.", "Ok");
            }
            finally
            {
                // The loading dialog is closed on every path, including validation alerts and
                // failures.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Opens the product popup; exceptions from pushing it are ignored.
        /// </summary>
        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            try
            {
                await PopupNavigation.Instance.PushAsync(new ProductPopup());
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Runs on each text change of the amount entry and recomputes the converted amount through
        /// MethodUtil.ConvertPlaceOrderCurrencyAsync. Failures are swallowed, so typing never shows
        /// an error.
        /// </summary>
        private async void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                await MethodUtil.ConvertPlaceOrderCurrencyAsync();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Opens the preferred-branch popup; exceptions from pushing it are ignored.
        /// </summary>
        private async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            try
            {
                await PopupNavigation.Instance.PushAsync(new PreferredBranchPopup());
            }
            catch (Exception ex) { }
        }
    }
}
