/*
 * Drives the app through its phone sign-up, login, profile edit and logout screens with text
 * commands, and checks each outcome in both the server's copy of the user and the app's local
 * database. Tests reach the phone screen through a menu item that needs registration. They read
 * the verification code back from the server's SMS record and wait for each screen before going
 * on. Seed puts a user on the server before Start, and Stored and ServerUser read the two copies
 * afterwards. Several tests swap a static server setting to force a failure, then put it back
 * before going on.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using QuanoVio.Models;
using QuanoVio.UserModModals;
using QuanoVio.Utilities;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace QuanoVio.Tests
{
    public class RegistrationTests : AppTest
    {
        [Fact]
        public void NewNumberRegistersThroughCodeAndProfileAndMyProfileStoresTheApproval()
        {
            Start();
            OpenPhoneScreen("My Profile");
            SendPhone("3001110001");
            // The number gains the 92 prefix, and the message must end in six digits because Code
            // takes exactly its last six characters.
            Assert.Matches(@"^Your verification code is \d{6}$", Server(HttpMethod.Get, "/sms/923001110001"));
            Do("type Enter OTP here " + Code("923001110001"));
            Do("tap PROCEED");
            See("== Create Profile ==");
            Do("type First Name Ali");
            Do("type Last Name Khan");
            Do("type CNIC 1234512345671");
            // Thirteen typed digits come back grouped 5-7-1 with dashes, while the server and the
            // store keep the plain digits.
            See("[entry CNIC: 12345-1234567-1]");
            Do("tap Front");
            Do("tap Back");
            // Each picture tap leaves a cropped image path on screen, so two matches mean both
            // CNIC sides are picked before Submit checks them.
            Assert.True(Until(() => Regex.Matches(Host.Screen, @"\(/.*CROP_").Count == 2), Host.Screen);
            Do("tap Submit");
            See("[dialog] Profile Created! / Your profile was created successfully. Please wait for confirmation.");
            Do("tap Ok");
            See("== Forex Rates ==");

            var sent = ServerUser("923001110001");
            // A new registration reaches the server inactive and waits for the back-office
            // approval done further down.
            Assert.Equal(("Ali", "Khan", "1234512345671", false), (sent.FirstName, sent.LastName, sent.CNIC, sent.IsActive));
            // The uploaded front picture must decode as a square image.
            using (var front = SKBitmap.Decode(sent.CnicFrontImage))
                Assert.Equal(front.Width, front.Height);
            Assert.NotNull(sent.CnicBackImage);
            // The local copy may land after the dialog, so the count is polled rather than read
            // once.
            Assert.True(Until(() => App.Database.GetRegisterUser().Result.Count == 1));
            var stored = Stored();
            Assert.Equal(("Ali", "Khan", "923001110001", "1234512345671"), (stored.FirstName, stored.LastName, stored.PhoneNumber, stored.CNIC));
            Assert.Equal(sent.CnicFrontImage, stored.CnicFrontImage);

            Do("menu");
            Do("tap My Profile");
            See("== My Profile ==");
            foreach (var text in new[] { "Ali Khan", "923001110001", "12345-1234567-1" })
                See(text);
            // Both CNIC pictures show on My Profile.
            Assert.Equal(2, Regex.Matches(Host.Screen, @"\(picture\)").Count);
            Do("wait 1");
            Server(HttpMethod.Post, "/backoffice/approve?phone=923001110001");
            // Approval on the server does not change the stored copy by itself; only reopening My
            // Profile below brings IsActive over.
            Assert.False(Stored().IsActive);
            Do("menu");
            Do("tap My Profile");
            Assert.True(Until(() => Stored().IsActive));
        }

        [Fact]
        public void KnownNumberLogsInWithTheCodeTheSmsReaderHandsInAndShowsItsProfile()
        {
            // The user is seeded inactive, so login works for a registration that is not yet
            // approved.
            Seed("923002220002", "4210112345673", false);
            Start();
            OpenPhoneScreen("My Orders");
            SendPhone("3002220002");
            var code = Code("923002220002");
            // Publishing the code under the SmsRecieved event, as the SMS reader would, fills the
            // entry and logs in without a PROCEED tap.
            OnMain(() => { MessagingCenter.Send<object, string>(new object(), Events.SmsRecieved.ToString(), code); return 0; });
            See("[entry Enter OTP here: " + code + "]");
            See("[dialog] Info! / Your profile is already Created");
            Do("tap Ok");
            See("== My Profile ==");
            foreach (var text in new[] { "Sara Ahmed", "923002220002", "42101-1234567-3" })
                See(text);
            var stored = Stored();
            Assert.Equal(("Sara", "Ahmed", "4210112345673"), (stored.FirstName, stored.LastName, stored.CNIC));
            Do("menu");
            Do("tap My Orders");
            See("== My Orders ==");
            // Once the user is logged in, My Orders opens without the registration prompt.
            DontSee("Registration Required!");
        }

        [Fact]
        public void EditProfileShowsTheStoredUserAndSendsAndStoresTheTypedNames()
        {
            Seed("923003330003", "4210112345673", false);
            Start();
            LogIn("3003330003");
            OpenEdit();
            // Edit Profile fills from the seeded user and shows the CNIC in its dashed form.
            See("[entry First Name: Sara]");
            See("[entry CNIC: 42101-1234567-3]");
            Do("type First Name Zara");
            Do("type Last Name Malik");
            Do("tap Save");
            See("Zara Malik");
            DontSee("Edit Profile");
            var sent = ServerUser("923003330003");
            // The CNIC left untouched on the page is sent unchanged alongside the new names.
            Assert.Equal(("Zara", "Malik", "4210112345673"), (sent.FirstName, sent.LastName, sent.CNIC));
            var stored = Stored();
            Assert.Equal(("Zara", "Malik", "4210112345673"), (stored.FirstName, stored.LastName, stored.CNIC));
        }

        [Fact]
        public void LogoutAsksFirstAndYesRemovesTheUserAndTheOrders()
        {
            Seed("923004440004", "4210112345673", true);
            // The order is posted straight to the server before Start, so the single local order
            // found below came from the server after login.
            var order = JsonConvert.SerializeObject(new OrderUserVM { ProductOrdered = "FC Selling", Currency = "USD", Amount = 100, phoneNumber = "923004440004", CNIC = "4210112345673" });
            ServerFixture.Http.PostAsync("/api/Order", new StringContent(order, Encoding.UTF8, "application/json")).Wait();
            Start();
            LogIn("3004440004");
            Do("menu");
            Do("tap My Orders");
            See("Order # ");
            Assert.Single(App.Database.GetOrdersListAsync().Result);
            Do("menu");
            Do("tap My Profile");
            See("== My Profile ==");
            Do("tap logout.png");
            See("[dialog] Confirmation! / Are you sure you want to logout?");
            Do("tap No");
            // No closes the dialog and keeps the user.
            Assert.True(Until(() => !Host.Screen.Contains("[dialog]")));
            Assert.Single(App.Database.GetRegisterUser().Result);
            Do("tap logout.png");
            Do("tap Yes");
            See("== Forex Rates ==");
            // Yes clears both the user and its orders from the local database.
            Assert.Empty(App.Database.GetRegisterUser().Result);
            Assert.Empty(App.Database.GetOrdersListAsync().Result);
            Do("menu");
            Do("tap My Profile");
            See("Registration Required!");
        }

        [Fact]
        public void EachMissingOrWrongPieceGivesItsMessageAndNothingIsRegistered()
        {
            Start();
            OpenPhoneScreen("Place Order");
            Do("type txtPhoneNumber 0");
            // A leading zero is refused and leaves the entry empty.
            Assert.Equal("", OnMain(() => Host.Find<Entry>("txtPhoneNumber").Text));
            Do("type txtPhoneNumber 30055");
            Tap("Next", "txtErrorCode", "Please provide complete text.");
            var port = StaticVariables.port;
            // Port 1 makes the phone request fail so the connection message shows, and the old
            // port is restored before the real send.
            StaticVariables.port = 1;
            Do("type txtPhoneNumber 3005550005");
            Tap("Next", "txtErrorCode", "There is poor internet connection.");
            StaticVariables.port = port;
            SendPhone("3005550005");

            Tap("PROCEED", "txtErrorCode", "OTP required.");
            Do("type Enter OTP here 123");
            Tap("PROCEED", "txtErrorCode", "Invalid length");
            var link = StaticVariables.APILinkXPRT;
            // Nowhere makes the resend request fail, and the loading indicator must be gone after
            // the error.
            StaticVariables.APILinkXPRT = Nowhere;
            Tap("Resend Code", "txtErrorCode", "Something went wrong. Try again.");
            DontSee("[loading]");
            StaticVariables.APILinkXPRT = link;
            var first = Code("923005550005");
            Do("tap Resend Code");
            // Resend issues a new code, and the first one is then refused with the administrator
            // alert.
            Assert.True(Until(() => Code("923005550005") != first));
            Do("type Enter OTP here " + first);
            Do("tap PROCEED");
            See("[dialog] Alert! / There is some problem. Please contact the Administrator.");
            Do("tap Ok");
            Do("type Enter OTP here " + Code("923005550005"));
            Do("tap PROCEED");
            See("== Create Profile ==");

            Tap("Submit", "lblErrorCode", "Please provide complete information.");
            Do("type First Name Ali");
            Do("type Last Name Khan");
            // Twelve digits show as 12345-1234567 and are still incomplete; fourteen are cut to
            // thirteen further down.
            Do("type CNIC 123451234567");
            See("[entry CNIC: 12345-1234567]");
            Tap("Submit", "lblErrorCode", "Please provide complete information.");
            Do("type CNIC 12345123456712");
            See("[entry CNIC: 12345-1234567-1]");
            Tap("Submit", "lblErrorCode", "Both images required.");
            Do("tap Front");
            See("CROP_");
            Tap("Submit", "lblErrorCode", "Both images required.");
            // After every rejected step, neither the server nor the local store holds the user.
            Assert.Null(ServerUser("923005550005"));
            Assert.Empty(App.Database.GetRegisterUser().Result);
        }

        [Fact]
        public void ChangedCnicOrNewCnicPhotoSendsTheProfileBackForApprovalButNamesAndProfilePhotoDoNot()
        {
            const string phone = "923006660006";
            Seed(phone, "4210112345673", true);
            Start();
            LogIn("3006660006");
            Assert.True(Stored().IsActive);

            OpenEdit();
            See("[entry First Name: Sara]");
            Do("type First Name Omar");
            Do("tap Update Image");
            See("CROP_");
            // A new first name and profile picture keep the server copy active.
            Do("tap Save");
            See("Omar Ahmed");
            var sent = ServerUser(phone);
            Assert.True(sent.IsActive);
            Assert.NotNull(sent.ProfilePicture);

            OpenEdit();
            See("[entry CNIC: 42101-1234567-3]");
            Do("type CNIC 4210199999999");
            Do("tap Save");
            See("== My Profile ==");
            See("42101-9999999-9");
            // A changed CNIC is saved on the server as inactive and is shown on the page with
            // dashes.
            Assert.Equal(("4210199999999", false), (ServerUser(phone).CNIC, ServerUser(phone).IsActive));

            Server(HttpMethod.Post, "/backoffice/approve?phone=" + phone);
            Do("menu");
            Do("tap My Profile");
            // Reopening My Profile brings the approval into the stored user before the next edit.
            Assert.True(Until(() => Stored().IsActive));
            OpenEdit();
            See("[entry CNIC: 42101-9999999-9]");
            // The front CNIC picture takes taps through a gesture recognizer, so its Tapped event
            // is raised directly on the main thread.
            OnMain(() => { var image = Host.Find<Image>("imgFront"); image.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(image); return 0; });
            See("CROP_");
            Do("tap Save");
            See("== My Profile ==");
            // Replacing the front picture sends the profile back for approval, and the server's
            // front image is no longer the seeded bytes.
            Assert.True(Until(() => !ServerUser(phone).IsActive));
            Assert.NotEqual(new byte[] { 1, 2 }, ServerUser(phone).CnicFrontImage);
        }

        [Fact]
        public void AStoredUserTheServerDoesNotHoldLetsTheStartLoadOnAndOpensItsProfile()
        {
            // The user is saved only in the local database, so the server never holds this number.
            App.Database.SaveRegisterUserAsync(new RegisterUser { FirstName = "Sara", LastName = "Ahmed", PhoneNumber = "923007070007", CNIC = "4210112345673" }).Wait();
            Start();
            Do("menu");
            Do("tap Contact us");
            See("Head Office");
            Do("menu");
            Do("tap My Profile");
            See("Sara Ahmed");
            // My Profile opens from the stored copy with no loading indicator left showing, and
            // the user stays inactive.
            DontSee("[loading]");
            Assert.False(Stored().IsActive);
        }

        /// <summary>The server holds this registration already, as a number registered before.</summary>
        static void Seed(string phone, string cnic, bool active)
        {
            // The names Sara Ahmed and the image bytes {1,2} and {3,4} are what the tests look for
            // on screen and compare against the server.
            var user = new RegisterUser { FirstName = "Sara", LastName = "Ahmed", PhoneNumber = phone, CNIC = cnic, CnicFrontImage = new byte[] { 1, 2 }, CnicBackImage = new byte[] { 3, 4 }, IsActive = active };
            var body = new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json");
            // The server answers with the JSON string "Success", quotes included.
            Assert.Equal("\"Success\"", ServerFixture.Http.PostAsync("/api/RegisterUser?isUpdate=false", body).Result.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Takes the last six characters of the number's SMS record, so "Your verification code is
        /// 123456" gives 123456; after Resend it returns the new code.
        /// </summary>
        static string Code(string phone)
        {
            var sms = Server(HttpMethod.Get, "/sms/" + phone);
            return sms.Substring(sms.Length - 6);
        }

        /// <summary>
        /// The server returns the user as JSON inside a JSON string, so it is deserialized twice,
        /// and a never-registered number yields null.
        /// </summary>
        static RegisterUser ServerUser(string phone) =>
            JsonConvert.DeserializeObject<RegisterUser>(JsonConvert.DeserializeObject<string>(Server(HttpMethod.Get, "/api/RegisterUser/" + phone)));

        /// <summary>
        /// Single throws unless exactly one user is stored, so every read also checks that no
        /// duplicate was saved.
        /// </summary>
        static RegisterUser Stored() => App.Database.GetRegisterUser().Result.Single();


        /// <summary>
        /// Opens Edit Profile and waits for the stored user it loads (a new view model the page
        /// binds to), as a person waits for the fields to fill.
        /// </summary>
        void OpenEdit()
        {
            // Comparing with the view model held before the tap keeps an earlier edit page's
            // binding from ending the wait too soon.
            var before = BindingClass.EditProfileVM;
            Do("tap Edit");
            Assert.True(Until(() => OnMain(() => Host.Find<Label>("lblErrorCode")?.BindingContext) is object bound && bound != before), Host.Screen);
        }

        void OpenPhoneScreen(string menuItem)
        {
            Do("menu");
            Do("tap " + menuItem);
            // Any menu item that needs a user raises the same registration dialog.
            See("[dialog] Registration Required!");
            Do("tap Create/Login Account");
            // The +92 prefix marks the phone screen.
            See("+92");
        }

        void SendPhone(string digits)
        {
            Do("type txtPhoneNumber " + digits);
            Do("tap Next");
            // An empty OTP entry shows the code screen is open with no code typed yet.
            See("[entry Enter OTP here: ]");
        }

        /// <summary>Logs in a number the server holds, typing the code, and lands on My Profile.</summary>
        void LogIn(string digits)
        {
            OpenPhoneScreen("My Profile");
            SendPhone(digits);
            // Codes are filed under the number with the 92 prefix.
            Do("type Enter OTP here " + Code("92" + digits));
            Do("tap PROCEED");
            See("Your profile is already Created");
            Do("tap Ok");
            See("== My Profile ==");
        }

        /// <summary>
        /// Taps and waits for the message in the error label (hidden on the phone and code
        /// screens), cleared first as the entry's focus would clear it.
        /// </summary>
        void Tap(string button, string label, string message)
        {
            // Clearing the label first keeps an earlier identical message from passing the wait;
            // on failure, the label text and the screen are reported.
            OnMain(() => Host.Find<Label>(label).Text = "");
            Do("tap " + button);
            Assert.True(Until(() => OnMain(() => Host.Find<Label>(label).Text) == message), OnMain(() => Host.Find<Label>(label).Text) + "\n" + Host.Screen);
        }
    }
}
