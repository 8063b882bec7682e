/*
 * Fills the profile view model held by BindingClass from the first locally stored registered user
 * each time the page appears, and formats the CNIC. When that user is inactive and the server
 * answers, it asks the API for the user's activation flag and saves the flag back to the local
 * database. Tapping opens EditProfile, and logging out clears local data and swaps in a fresh
 * MainPage.
 */
using Acr.UserDialogs;
using QuanoVio.UserModModals;
using QuanoVio.UserModViews;
using QuanoVio.Utilities;
using ImageCircle.Forms.Plugin.Abstractions;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Refit;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyProfile : Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Runs on every appearance, so values changed on EditProfile show up when navigating back.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            UserDialogs.Instance.ShowLoading();
            // A failed server check leaves the stored user as it is.
            try
            {
                await GetRegisteredUser();
            }
            catch (Exception)
            {
            }
            // Set after the refresh finishes, so bindings first read the updated values.
            BindingContext = BindingClass.MyProfileVM;
            UserDialogs.Instance.HideLoading();
        }
        public MyProfile()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Any navigation error is swallowed, so a failed push leaves the user on this page.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new EditProfile());
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// With an empty user table nothing is assigned, and the view model keeps its earlier
        /// values.
        /// </summary>
        private async Task GetRegisteredUser()
        {
            var result = await App.Database.GetRegisterUser();
            if (result.Count > 0)
            {
                var user = result.FirstOrDefault();
                BindingClass.MyProfileVM.Name = user.FirstName + " " + user.LastName;
                BindingClass.MyProfileVM.Phone = user.PhoneNumber;
                // Example: "1234512345671" becomes "12345-12345671", then "12345-1234567-1". The
                // second index counts the first dash. A value under 12 characters makes Insert
                // throw, which also skips the image assignments below.
                if (!string.IsNullOrEmpty(user.CNIC))
                {
                    string cnic = user.CNIC;
                    cnic = cnic.Insert(5, "-");
                    cnic = cnic.Insert(13, "-");
                    BindingClass.MyProfileVM.CNIC = cnic;
                }
                BindingClass.MyProfileVM.FImage = user.CnicFrontImage;
                BindingClass.MyProfileVM.BImage = user.CnicBackImage;
                BindingClass.MyProfileVM.PImage = user.ProfilePicture;

                // Only inactive users are checked remotely, so an active flag is never re-queried.
                if(!user.IsActive)
                {
                    if (MethodUtil.CheckConnectivity())
                    {
                        var remoteResult = await CrossConnectivity.Current.IsRemoteReachable(StaticVariables.ServerAddress, StaticVariables.port, 5000);
                        if (remoteResult)
                        {
                            // The lookup uses the raw, undashed CNIC stored locally.
                            var response = await RestService.For<IRefitData>(StaticVariables.APILinkXPRT).GetRegisterUserByPhoneAndCNIC(user.PhoneNumber, user.CNIC);
                            if (response.StatusCode == HttpStatusCode.OK)
                            {
                                var content = await response.Content.ReadAsStringAsync();
                                // The body is a JSON string whose value is itself JSON, hence the
                                // two deserializations.
                                var remoteUser = JsonConvert.DeserializeObject<RegisterUser>(JsonConvert.DeserializeObject<string>(content));
                                // Only the activation flag is taken from the server, and the other
                                // local fields stay as stored.
                                user.IsActive = remoteUser.IsActive;
                                await App.Database.SaveRegisterUserAsync(user);

                            }
                        }
                    }
                }
            }
        }
        public async void LogOutUser(object sender, EventArgs e)
        {
            var config = new ConfirmConfig
            {
                Message = "Are you sure you want to logout?",
                Title = "Confirmation!",
                OkText = "Yes",
                CancelText = "No"
            };
            var res = await UserDialogs.Instance.ConfirmAsync(config);
            if (res)
            {
                UserDialogs.Instance.ShowLoading();

                // Clears stored data, so the next GetRegisteredUser finds no user.
                App.Database.DeleteLocalDB();
                // Replacing MainPage discards the whole navigation stack, so back navigation
                // cannot return to this profile.
                Application.Current.MainPage = new NavigationPage(new MainPage())
                {
                    BarBackgroundColor = Color.FromHex("#ff054ca1"),
                    BackgroundColor = Color.White,
                    BarTextColor = Color.White
                };
                UserDialogs.Instance.HideLoading();
            }
        }
    }
}
