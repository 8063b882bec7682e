/*
 * Main flyout page that loads app-wide data once, routes menu choices to detail pages and runs a
 * one-second rates countdown. The first OnAppearing runs GetData behind a static flag, so the
 * locations, the user record, the orders, the contact data, the news and the rates data load once
 * per process. OnAppearing and OnDisappearing drive the timer through two flags: scndTimer says
 * whether it should keep ticking, and timerRunning records whether one is still scheduled. Results
 * go to shared state in StaticVariables and BindingClass, whose view-model defaults are reset each
 * time this page is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

using Plugin.Connectivity;

using Refit;

using Acr.UserDialogs;

using Xamarin.Forms;
using Xamarin.Essentials;

using QuanoVio.Services;
using QuanoVio.Utilities;
using QuanoVio.UserModModals;

using Location = Xamarin.Essentials.Location;

namespace QuanoVio
{
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            InitializeComponent();
            masterPage.listView.ItemSelected += OnItemSelected;
            // Each new MainPage puts the shared currency and popup view models back to their
            // defaults.
            ResetViewModals();
        }

        private async Task GetData()
        {
            if (!StaticVariables.ApplicationStarted)
            {
                // The flag is set before the first await, so an appearance that comes while
                // loading is still under way skips the whole block.
                StaticVariables.ApplicationStarted = true;

                await MethodUtil.GetLocations();

                // This is async void and is not awaited, so the location lookup runs alongside the
                // later load steps.
                GetCurrentLocation();
                await GetRegisteredUserData();
                await MethodUtil.GetUserOrders(false);
                MethodUtil.SetClientPagesWebViewSourcs();
                MethodUtil.SetStaticPagesViews();
                await MethodUtil.GetContactUS();
                await MethodUtil.GetNewsAndPromotions(false);
                await MethodUtil.DDTTCharges();
                await MethodUtil.DDTTRates();
            }
        }

        /// <summary>
        /// Read by the timer callback on each tick; false makes it stop at that tick.
        /// </summary>
        bool scndTimer = true;
        /// <summary>
        /// True from StartTimmer until a tick returns false; it is assigned from the callback's
        /// return value.
        /// </summary>
        bool timerRunning;

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            //Start Local GetData() and other Methods which needs to be run only ONCE during the appliction lifetime 
            await GetData();

            // The flag is set back to true, so a timer from an earlier appearance that has not
            // ticked yet keeps running, and a new one starts only when none runs.
            scndTimer = true;
            if (!timerRunning)
            {
                StartTimmer();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The timer is not cancelled here. Its next tick returns false and clears
            // timerRunning, unless OnAppearing sets scndTimer back to true first.
            scndTimer = false;
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            IsPresented = false;

            // Clearing the selection lets the same item be picked again. The ItemSelected event
            // this raises carries a null item, which the check below skips.
            masterPage.listView.SelectedItem = null;
            var item = e.SelectedItem as MasterPageItem;
            // Do appearing of Detail at iTem selected in menu
            if (item != null)
            {
                // Waits 300 ms after the flyout is closed before Detail is replaced.
                await Task.Delay(300);
                // Items are matched by their exact Title text, so a changed menu title falls
                // through to the default case.
                switch (item.Title)
                {
                    case "My Profile":
                    case "Place Order":
                    case "My Orders":
                        var registeredUser = await App.Database.GetRegisterUser();
                        // With no stored user, OK pushes CreateUser onto this page's navigation,
                        // and Cancel leaves Detail unchanged.
                        if (registeredUser.Count == 0)
                        {
                            var result = await UserDialogs.Instance.ConfirmAsync(
                                new ConfirmConfig
                                {
                                    Title = "Registration Required!",
                                    Message = "An account is required to use this feature.",
                                    OkText = "Create/Login Account",
                                    CancelText = "Cancel"
                                });
                            if (result)
                            {
                                await Navigation.PushAsync(new CreateUser());
                            }
                        }
                        else
                        {
                            // TargetType has to be a Page type with a public parameterless
                            // constructor, or this line throws.
                            var page = (Page)Activator.CreateInstance(item.TargetType);
                            // A new NavigationPage is built on each choice, so the previous detail
                            // stack is dropped.
                            var navigationPage = new NavigationPage(page) { BarBackgroundColor = Color.FromHex("#ff054ca1"), BackgroundColor = Color.White, BarTextColor = Color.White };
                            Detail = navigationPage;
                        }
                        break;
                    default:
                        var page2 = (Page)Activator.CreateInstance(item.TargetType);
                        var navigationPage2 = new NavigationPage(page2) { BarBackgroundColor = Color.FromHex("#ff054ca1"), BackgroundColor = Color.White, BarTextColor = Color.White };
                        Detail = navigationPage2;
                        break;
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // With the menu closed, the base call pops a page pushed in Detail, and that press ends
            // there. Otherwise this returns true at once, so the system back action is always
            // consumed. Closing the menu, or asking to exit on the root detail page, is done
            // afterwards on the main thread.
            if (!IsPresented && base.OnBackButtonPressed())
            {
                return true;
            }
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (IsPresented)
                {
                    IsPresented = false;
                }
                else if (Detail.Navigation.NavigationStack.Count == 1)
                {
                    var result = await UserDialogs.Instance.ConfirmAsync(
                        new ConfirmConfig
                        {
                            Title = "Confirm!",
                            Message = "Are you sure you want to exit?",
                            OkText = "Yes",
                            CancelText = "No"
                        });
                    if (result)
                    {
                        // Closing the app goes through the platform-specific INativeHelper
                        // service.
                        DependencyService.Get<INativeHelper>().CloseApplication();
                    }
                }
            });

            return true;
        }

        /// <summary>
        /// Only the first stored user is checked. The server is asked only while that user is
        /// inactive and the server can be reached within 5000 ms. Otherwise, or when the request
        /// fails, the stored record is left as it is and the later load steps still run.
        /// </summary>
        private async Task GetRegisteredUserData()
        {
            try
            {
                List<RegisterUser> registerUser = await App.Database.GetRegisterUser();
                if (registerUser.Count > 0)
                {
                    var user = registerUser.FirstOrDefault();
                    if (!user.IsActive)
                    {
                        if (MethodUtil.CheckConnectivity())
                        {
                            // Waits up to 5000 ms for the server host and port to answer before
                            // the request is sent.
                            if (await CrossConnectivity.Current.IsRemoteReachable(StaticVariables.ServerAddress, StaticVariables.port, 5000))
                            {
                                var data = await RestService.For<IRefitData>(StaticVariables.APILinkXPRT).GetRegisterUserByPhoneAndCNIC(user.PhoneNumber, user.CNIC);
                                if (data.StatusCode == HttpStatusCode.OK)
                                {
                                    var json = await data.Content.ReadAsStringAsync();
                                    // The body is a JSON string whose text is itself JSON, so it
                                    // is deserialized twice: first to a string, then to
                                    // RegisterUser.
                                    var JSONString = JsonConvert.DeserializeObject<string>(json);
                                    var serverUser = JsonConvert.DeserializeObject<RegisterUser>(JSONString);

                                    // Only IsActive is taken from the server copy, and the other
                                    // stored fields are kept.
                                    user.IsActive = serverUser.IsActive;

                                    await App.Database.SaveRegisterUserAsync(user);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void StartTimmer()
        {
            timerRunning = true;
            // The callback runs every second. Device.StartTimer keeps calling it while it returns
            // true.
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                if (StaticVariables.TimmerValue != 0)
                {
                    StaticVariables.TimmerValue -= 1;
                    // For example, 15 becomes 14 and shows "00:14". D2 pads single digits, so 5
                    // shows "00:05".
                    BindingClass.ForexRatesScreenVM.RemainingTime = $"00:{StaticVariables.TimmerValue.ToString("D2")}";
                }
                else
                {
                    // At 0 nothing is decremented, and rates are requested on this tick and on
                    // each later tick while TimmerValue stays 0.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await MethodUtil.GetRates();
                    });
                }
                // The return value and timerRunning come from scndTimer, so a disappearance stops
                // the timer here unless a reappearance has already set the flag back.
                return timerRunning = scndTimer;
            });
        }

        private void ResetViewModals()
        {
            ResetCurrencies();
            ResetPopupModals();
        }

        private void ResetPopupModals()
        {
            // The rates screen opens with Buying Rate marked visible, and the converter opens with
            // Selling Rate marked visible.
            BindingClass.PopupModalVMs = new List<PopupModalVM>
            {
                new PopupModalVM { IsVisible = true, Name = "Buying Rate" },
                new PopupModalVM { IsVisible = false, Name = "Selling Rate" }
            };
            BindingClass.PopupModalVMCurrencyConvertere = new List<PopupModalVM>
            {
                new PopupModalVM { IsVisible = false, Name = "Buying Rate" },
                new PopupModalVM { IsVisible = true, Name = "Selling Rate" }
            };
        }

        private void ResetCurrencies()
        {
            // The converter starts at 1 US Dollar to 0 Pakistani Rupee on the selling rate, with
            // both amounts at font size 30.
            BindingClass.currenciesModel.CurrencyType = "Selling Rate";

            BindingClass.currenciesModel.IconSourceLeft = "USD.png";
            BindingClass.currenciesModel.TitleLeft = "USD";
            BindingClass.currenciesModel.NameLeft = "US Dollar";

            BindingClass.currenciesModel.IconSourceRight = "PKR.png";
            BindingClass.currenciesModel.TitleRight = "PKR";
            BindingClass.currenciesModel.NameRight = "Pakistani Rupee";

            BindingClass.currenciesModel.CurrencyLeft = "1";
            BindingClass.currenciesModel.CurrencyRight = "0";

            BindingClass.currenciesModel.LeftFont = 30;
            BindingClass.currenciesModel.RightFont = 30;
        }

        /// <summary>
        /// Async void, so callers cannot await it. Every exception is caught here, and on any
        /// failure StaticVariables.CurrentPosition keeps its earlier value.
        /// </summary>
        private async void GetCurrentLocation()
        {
            try
            {

                if (await MethodUtil.CheckforLocationPermissions())
                {
                    var location = await Geolocation.GetLocationAsync();

                    if (location != null)
                    {
                        // A latitude of exactly 0 is treated as having no usable fix: the user is
                        // sent to the location settings and the position is not stored.
                        if (location.Latitude == .0)
                        {
                            DependencyService.Get<IGPSLocationHelper>().DisplayLocationSettingsRequest();
                            return;
                        }
                        StaticVariables.CurrentPosition = location;
                    }
                }
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (FeatureNotEnabledException)
            {
                // Location services are turned off, so the platform helper shows the location
                // settings request.
                DependencyService.Get<IGPSLocationHelper>().DisplayLocationSettingsRequest();
            }
            catch (PermissionException)
            {
            }
            catch (Exception)
            {
                // Unable to get location
            }
        }
    }
}
