/*
 * Code-behind for a page that takes a phone number, checks that the device is online and the
 * server reachable, and posts the number for verification. A JSON reply of "Success" pushes
 * VerifyPhoneNumber with the prefixed number, and every other outcome writes a message into
 * txtErrorCode. The entry's events clear that message on focus, blank a lone leading "0", and
 * submit through the same click handler on Completed.
 */
using Acr.UserDialogs;
using QuanoVio.Utilities;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Refit;
using System;
using System.Net;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateUser : ContentPage
    {
        public CreateUser()
        {
            InitializeComponent();
		}
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Focusing the entry on each appearance lets the user type straight away.
            txtPhoneNumber.Focus();
        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                // The fixed "92" prefix plus the length test below means the entry must hold
                // exactly 10 characters, for example "3001234567" becomes "923001234567", which
                // has length 12.
                string phoneNumber = "92";
                phoneNumber = phoneNumber + txtPhoneNumber.Text;
                if (phoneNumber.Length == 12)
                {
                        if (MethodUtil.CheckConnectivity())
                        {
                            // The third argument is the timeout in milliseconds, so an unreachable
                            // server fails this check after 5 seconds.
                            if (await CrossConnectivity.Current.IsRemoteReachable(StaticVariables.ServerAddress, StaticVariables.port, 5000))
                            {
                                var client = RestService.For<IRefitData>(StaticVariables.APILinkXPRT);
                                var result = await client.PostPhoneVerification(phoneNumber);
                                if (result.StatusCode == HttpStatusCode.OK)
                                {
                                    // The body is read as a JSON string, so the server's quoted
                                    // text is unquoted before it is compared with "Success".
                                    var data = JsonConvert.DeserializeObject<string>(await result.Content.ReadAsStringAsync());
                                    if (data == "Success")
                                    {
                                        // The spinner is hidden before navigation so it does not
                                        // stay over the next page.
                                        UserDialogs.Instance.HideLoading();
                                        await Navigation.PushAsync(new VerifyPhoneNumber(phoneNumber));
                                    }
                                    else
                                    {
                                        txtErrorCode.Text = "There is some problem. Please contact with Administrator.";
                                    }
                                }
                                else
                                {
                                    txtErrorCode.Text = "Service is stopped for maintenance.";
                                }
                            }
                            else
                            {
                                txtErrorCode.Text = "There is poor internet connection.";
                            }
                        }
                        else
                        {
                            txtErrorCode.Text = "There is no internet connection.";
                        }
                }
                else
                {
                    txtErrorCode.Text = "Please provide complete text.";
                }
                // Runs on every path that does not throw, including after navigation and after
                // each error message.
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception)
            {
                // Any exception from the network call, the request or parsing ends here with a
                // generic message, and the spinner is still hidden.
                txtErrorCode.Text = "There is some problem please try again.";
                UserDialogs.Instance.HideLoading();
            }
        }
        private void TxtPhoneNumber_Focused(object sender, FocusEventArgs e)
        {
            txtErrorCode.Text = "";
        }
        private void TxtPhoneNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Only a text of exactly "0" is cleared, so the number cannot start with zero. The
                // resulting empty text fires this handler again but changes nothing.
                if (!string.IsNullOrEmpty(txtPhoneNumber.Text) && txtPhoneNumber.Text == "0")
                {
                    txtPhoneNumber.Text = "";
                }
            }
            catch (Exception)
            {

            }
        }
        private void txtPhoneNumber_Completed(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtPhoneNumber.Text) && txtPhoneNumber.Text != "0")
                {
                    // The click handler reads neither argument, so passing nulls runs the same
                    // submit path as the button.
                    Button_Clicked(null, null);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
