/*
 * Verifies a phone number with a code sent to it, then sends the user to either an existing
 * profile or profile creation. The constructor subscribes to an SMS event, so a code that arrives
 * that way is typed into the entry and submitted through the same handler as the button.
 * Button_Clicked checks the input and the network, posts the code, and on success looks up a
 * registered user by the same phone number. It then fills the shared BindingClass.CreateProfileVM
 * and the local database, or pushes CreateProfile. The tap handler asks the server to send a new
 * code to phoneNumber.
 */
using QuanoVio.Models;
using QuanoVio.Services;
using QuanoVio.UserModModals;
using QuanoVio.Utilities;
using System;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Plugin.Connectivity;
using Refit;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerifyPhoneNumber : ContentPage
    {
        /// <summary>
        /// Phone number given to the constructor; it is the key for requesting a code, verifying it
        /// and looking up the registered user.
        /// </summary>
        string phoneNumber = "";
        public VerifyPhoneNumber(string phone)
        {
            InitializeComponent();
            // Button_Clicked is called with null sender and args, which it never reads, so an SMS
            // code is submitted exactly as if the user had pressed the button.
            Utilities.Utilities.Subscribe<String>(this, Events.SmsRecieved, (code) =>
            {
                txtVerify.Text = code;
                Button_Clicked(null, null);
            });
            phoneNumber = phone;
        }

        private void RequestReadSMS()
        {
            ListenToSMSRetriever.ListenToSmsRetriever();
        }

        /// <summary>
        /// The SMS listener is started again each time the page appears, but only on Android; other
        /// platforms rely on typed input.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Device.RuntimePlatform == Device.Android)
            {
                this.RequestReadSMS();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// The checks run in a fixed order: non-empty, exactly six characters, device connectivity,
        /// then server reachability. The first check that fails writes its message to txtErrorCode
        /// and hides the loading dialog. Any exception, including network or JSON failures, ends in
        /// the generic "Something went wrong" message.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                if (!string.IsNullOrEmpty(txtVerify.Text))
                {
                    // Only the character count is checked, so "12345a" passes and is left for the
                    // server to reject, while "12345" stops here with "Invalid length".
                    if (txtVerify.Text.Length == 6)
                    {
                        if (MethodUtil.CheckConnectivity())
                        {
                            // Waits up to 5000 ms for the server. Failing here while the device is
                            // connected is reported as a weak connection rather than no
                            // connection.
                            if(await CrossConnectivity.Current.IsRemoteReachable(StaticVariables.ServerAddress, StaticVariables.port, 5000))
                            {
                                // A new Refit client is built on every submit; nothing is cached
                                // between calls.
                                var client = RestService.For<IRefitData>(StaticVariables.APILinkXPRT);
                                HttpResponseMessage response = await client.PostPhoneVerificationWithCode(phoneNumber, txtVerify.Text);

                                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                                {
                                    // The body is a JSON string literal, so it is deserialized
                                    // before comparing; for example the body "\"Success\"" becomes
                                    // Success and passes.
                                    var result = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());

                                    if (result == "Success")
                                    {
                                        // The user lookup is made only after the code has been
                                        // accepted, using the same phone number.
                                        var retResponse = await client.GetRegisterUserByPhone(phoneNumber);

                                        if (retResponse.StatusCode == System.Net.HttpStatusCode.OK)
                                        {
                                            // This body is also a JSON string whose content is
                                            // itself JSON. The literal text "null" means no user
                                            // is registered; any other content is deserialized a
                                            // second time into RegisterUser.
                                            var userJson = JsonConvert.DeserializeObject<string>(await retResponse.Content.ReadAsStringAsync());

                                            if (userJson != "null")
                                            {
                                                RegisterUser user = JsonConvert.DeserializeObject<RegisterUser>(userJson);

                                                // Copies the user into the shared view model so the
                                                // profile screens opened next show these values.
                                                BindingClass.CreateProfileVM.FirstName = user.FirstName;
                                                BindingClass.CreateProfileVM.LastName = user.LastName;
                                                BindingClass.CreateProfileVM.Phone = user.PhoneNumber;
                                                BindingClass.CreateProfileVM.CNIC = user.CNIC;
                                                BindingClass.CreateProfileVM.FImage = user.CnicFrontImage;
                                                BindingClass.CreateProfileVM.BImage = user.CnicBackImage;

                                                // The user is saved locally before navigation, so
                                                // the profile page can read it from the database.
                                                await App.Database.SaveRegisterUserAsync(user);

                                                UserDialogs.Instance.HideLoading();
                                                await DisplayAlert("Info!", "Your profile is already Created", "Ok");

                                                var mainPage = new MainPage()
                                                {
                                                    Detail = new NavigationPage(new MyProfile())
                                                    {
                                                        BackgroundColor = Color.White,
                                                        BarBackgroundColor = Color.FromHex("#ff054ca1"),
                                                        BarTextColor = Color.White
                                                    }
                                                };
                                                // Replacing Application.MainPage drops the whole
                                                // verification stack; PopToRootAsync then acts on
                                                // this page's own navigation.
                                                Xamarin.Forms.Application.Current.MainPage = new NavigationPage(mainPage)
                                                {
                                                    BackgroundColor = Color.White,
                                                    BarBackgroundColor = Color.FromHex("#ff054ca1"),
                                                    BarTextColor = Color.White
                                                };
                                                await Navigation.PopToRootAsync();
                                            }
                                            else
                                            {
                                                UserDialogs.Instance.HideLoading();
                                                // A verified number with no registered user
                                                // continues to profile creation with the same phone
                                                // number.
                                                await Navigation.PushAsync(new CreateProfile(phoneNumber));
                                            }
                                        }
                                        else
                                        {
                                            UserDialogs.Instance.HideLoading();
                                            // A non-OK status from the lookup is shown to the user
                                            // as maintenance.
                                            await DisplayAlert("Alert!", "Service is under maintenance.", "Ok");
                                        }
                                    }
                                    else
                                    {
                                        // Any verification answer other than "Success", such as a
                                        // rejected code, ends up here.
                                        await DisplayAlert("Alert!", "There is some problem. Please contact the Administrator.", "Ok");
                                        UserDialogs.Instance.HideLoading();
                                    }
                                }
                                else
                                {
                                    // A non-OK status from the verification post is shown as
                                    // maintenance.
                                    await DisplayAlert("Alert!", "Service is under maintenance.", "Ok");
                                    UserDialogs.Instance.HideLoading();
                                }
                            }
                            else
                            {
                                txtErrorCode.Text = "Weak internet connection.";
                                UserDialogs.Instance.HideLoading();
                            }
                        }
                        else
                        {
                            txtErrorCode.Text = "No internet connection.";
                            UserDialogs.Instance.HideLoading();
                        }
                    }
                    else
                    {
                        txtErrorCode.Text = "Invalid length";
                        UserDialogs.Instance.HideLoading();
                    }
                }
                else
                {
                    txtErrorCode.Text = "OTP required.";
                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (Exception)
            {
                UserDialogs.Instance.HideLoading();
                txtErrorCode.Text = "Something went wrong. Try again.";
            }
        }

        /// <summary>
        /// Resend handler: posts only phoneNumber to ask for a new code. It follows the same
        /// connectivity checks and failure messages as Button_Clicked, but writes them all to
        /// txtErrorCode instead of alerts.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                if (MethodUtil.CheckConnectivity())
                {
                    if(await CrossConnectivity.Current.IsRemoteReachable(StaticVariables.ServerAddress, StaticVariables.port, 5000))
                    {
                        var client = RestService.For<IRefitData>(StaticVariables.APILinkXPRT);
                        HttpResponseMessage response = await client.PostPhoneVerification(phoneNumber);

                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            var result = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());

                            if (result == "Success")
                            {
                                UserDialogs.Instance.HideLoading();
                            }
                            else
                            {
                                txtErrorCode.Text = "There was some problem. Please contact the Administrator.";
                            }
                        }
                        else
                        {
                            txtErrorCode.Text = "Service is under maintenance.";
                        }
                    }
                    else
                    {
                        txtErrorCode.Text = "Weak internet connection.";
                    }
                }
                else
                {
                    txtErrorCode.Text = "No internet connection.";
                }
                // This single HideLoading covers every branch above that did not throw.
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception)
            {
                UserDialogs.Instance.HideLoading();
                txtErrorCode.Text = "Something went wrong. Try again.";
            }
        }

        /// <summary>
        /// Clears any earlier error as soon as the entry gets focus, so a retry starts with no
        /// stale message.
        /// </summary>
        private void TxtVerify_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                txtErrorCode.Text = "";
            }
            catch (Exception)
            {
                
            }
        }

        private void txtVerify_Completed(object sender, EventArgs e)
        {
            try
            {
                // Pressing return submits any text except empty or exactly "0"; a wrong-length
                // value such as "123" still reaches Button_Clicked, which reports "Invalid
                // length".
                if (!string.IsNullOrEmpty(txtVerify.Text) && txtVerify.Text != "0")
                {
                    Button_Clicked(null, null);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
