/*
 * Collects a new user's first name, last name, CNIC number and photos of the CNIC's front and back
 * for the phone number passed to the constructor. Entered values and captured image bytes live in
 * the shared BindingClass.CreateProfileVM, which the page binds to, so the two photo handlers and
 * the submit handler work on the same data. On submit, the fields are checked per platform, then
 * network access and server reachability. A RegisterUser is then posted through a Refit IRefitData
 * client and the JSON string reply is read. On "Success" the user is saved to the local database
 * and the app's MainPage is replaced; other outcomes show an alert or set lblErrorCode.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using QuanoVio.UserModModals;
using QuanoVio.Utilities;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Refit;
using Xamarians.CropImage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using QuanoVio.Services;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateProfile : ContentPage
    {
        /// <summary>
        /// Starts as "" and is set once by the constructor; it is copied into the view model only
        /// at submit time, so the posted phone number always comes from this page.
        /// </summary>
        string phoneNumber = "";
        public CreateProfile(string phone)
        {
            InitializeComponent();
            phoneNumber = phone;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The context is set on every appearance, not in the constructor, and points at the
            // shared view model, so any values already entered there show up again when the page
            // reappears.
            BindingContext = BindingClass.CreateProfileVM;

        }
        /// <summary>
        /// Submit handler: shows a loader, validates and posts per platform, and hides the loader
        /// at the end; any exception thrown inside, from network, JSON or database, ends in the
        /// catch.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        // iOS checks only that first and last name are not empty; CNIC and the
                        // images are sent as they are.
                        if (BindingClass.CreateProfileVM.FirstName != "" && BindingClass.CreateProfileVM.LastName != "")
                        {
                            if (MethodUtil.CheckConnectivity())
                            {
                                // Probes the server's host and port with a 5000 ms timeout, so an
                                // unreachable server ends this path after about five seconds with
                                // the weak-connection message.
                                var isAlive = await CrossConnectivity.Current.IsRemoteReachable(StaticVariables.ServerAddress, StaticVariables.port, 5000);
                                if (isAlive)
                                {
                                    #region Create User Profile
                                    // The page's phone number is written into the shared view
                                    // model before the request object is built from it.
                                    BindingClass.CreateProfileVM.Phone = phoneNumber;
                                    // Dashes are removed from the CNIC before sending, so
                                    // "12345-1234567-1" is posted as "1234512345671".
                                    RegisterUser user = new RegisterUser()
                                    {
                                        FirstName = BindingClass.CreateProfileVM.FirstName,
                                        LastName = BindingClass.CreateProfileVM.LastName,
                                        PhoneNumber = BindingClass.CreateProfileVM.Phone,
                                        CNIC = BindingClass.CreateProfileVM.CNIC.Replace("-", ""),
                                        CnicFrontImage = BindingClass.CreateProfileVM.FImage,
                                        CnicBackImage = BindingClass.CreateProfileVM.BImage,
                                        CreatedDateTime = DateTime.Now
                                    };
                                    // Only for this exact phone number is the user sent with
                                    // IsActive set to true; for every other number IsActive is not
                                    // set here.
                                    if (phoneNumber == "920000000001")
                                    {
                                        user.IsActive = true;
                                    }
                                    // A new Refit client is built for each submit from the
                                    // APILinkXPRT base address.
                                    HttpResponseMessage responseMessage = await RestService.For<IRefitData>(StaticVariables.APILinkXPRT).PostRegisterUser(user, false);
                                    // Only status 200 counts; any other status, including other
                                    // 2xx codes such as 201, falls through to the maintenance
                                    // alert.
                                    if (responseMessage.StatusCode == HttpStatusCode.OK)
                                    {
                                        string jsonStringResult = await responseMessage.Content.ReadAsStringAsync();
                                        // The body is expected to be a JSON string literal such as
                                        // "\"Success\"", which deserializes to Success; a body
                                        // that is not a JSON string throws and ends in the catch.
                                        string result = JsonConvert.DeserializeObject<string>(jsonStringResult);
                                        if (result == "Success")
                                        {
                                            // The loader is hidden before each alert so the dialog
                                            // is not covered. It is hidden again after the switch,
                                            // which covers the paths that only set the label.
                                            UserDialogs.Instance.HideLoading();
                                            await DisplayAlert("Profile Created!", "Your profile is created successfully.", "Ok");
                                            #region Save Data in Local SQLLite
                                            // The user, with its image bytes, is saved locally
                                            // only after the server reported success and after the
                                            // alert was dismissed.
                                            await App.Database.SaveRegisterUserAsync(user);
                                            #endregion
                                            // Replacing MainPage drops this page and its
                                            // navigation stack; the new root shows MyProfile as
                                            // the detail page.
                                            Application.Current.MainPage = new NavigationPage(new MainPage()
                                            {
                                                Detail = new NavigationPage(new MyProfile())
                                                {
                                                    BarBackgroundColor = Color.FromHex("#ff054ca1"),
                                                    BackgroundColor = Color.White,
                                                    BarTextColor = Color.White
                                                }
                                            });
                                        }
                                        else if (result == "Alraedy Exist")
                                        {
                                            UserDialogs.Instance.HideLoading();
                                            // This branch runs when the server's reply exactly
                                            // matches the string in the comparison above.
                                            await DisplayAlert("Alert!", "This phone number is already registered.", "Ok");
                                        }
                                        else
                                        {
                                            UserDialogs.Instance.HideLoading();
                                            // Any other reply string, including null, lands here.
                                            await DisplayAlert("Alert!", "There is some problem. Please contact the Administrator.", "Ok");
                                        }
                                    }
                                    else
                                    {
                                        UserDialogs.Instance.HideLoading();
                                        // A non-200 status only shows this alert; nothing is saved
                                        // locally.
                                        await DisplayAlert("Alert!", "Service is under maintenance.", "Ok");
                                    }
                                    #endregion
                                }
                                else
                                {
                                    // The label-only paths leave the loader showing until it is
                                    // hidden after the switch.
                                    lblErrorCode.Text = "Weak internet connnection. Please check your internet connection.";
                                }
                            }
                            else
                            {
                                lblErrorCode.Text = "No internet connection.";
                            }
                        }
                        else
                        {
                            lblErrorCode.Text = "Please provide complete information.";
                        }
                        break;
                    // Android checks more than iOS before anything is sent: both names and the
                    // CNIC are filled in, the CNIC has 13 digits once dashes are removed, and both
                    // photos have been captured.
                    case Device.Android:
                        if (BindingClass.CreateProfileVM.FirstName != "" && BindingClass.CreateProfileVM.LastName != "" && BindingClass.CreateProfileVM.CNIC != "")
                        {
                            // For example "12345-1234567-1" becomes "1234512345671", which has
                            // 5+7+1 = 13 characters and passes; "12345-123456" gives 11 and is
                            // rejected.
                            if (BindingClass.CreateProfileVM.CNIC.Replace("-", "").Length == 13)
                            {
                                // FImage and BImage are set only by the front and back photo
                                // handlers below, so both photos must be taken before submitting.
                                if (BindingClass.CreateProfileVM.FImage != null && BindingClass.CreateProfileVM.BImage != null)
                                {
                                    if (MethodUtil.CheckConnectivity())
                                    {
                                        var isAlive = await CrossConnectivity.Current.IsRemoteReachable(StaticVariables.ServerAddress, StaticVariables.port, 5000);
                                        if (isAlive)
                                        {

                                            #region Create User Profile
                                            BindingClass.CreateProfileVM.Phone = phoneNumber;
                                            RegisterUser user = new RegisterUser()
                                            {
                                                FirstName = BindingClass.CreateProfileVM.FirstName,
                                                LastName = BindingClass.CreateProfileVM.LastName,
                                                PhoneNumber = BindingClass.CreateProfileVM.Phone,
                                                CNIC = BindingClass.CreateProfileVM.CNIC.Replace("-", ""),
                                                CnicFrontImage = BindingClass.CreateProfileVM.FImage,
                                                CnicBackImage = BindingClass.CreateProfileVM.BImage,
                                                CreatedDateTime = DateTime.Now
                                            };
                                            // Same per-submit client creation as on iOS, held in a
                                            // variable before the call.
                                            IRefitData api = RestService.For<IRefitData>(StaticVariables.APILinkXPRT);
                                            HttpResponseMessage responseMessage = await api.PostRegisterUser(user, false);
                                            if (responseMessage.StatusCode == HttpStatusCode.OK)
                                            {
                                                string jsonStringResult = await responseMessage.Content.ReadAsStringAsync();
                                                string result = JsonConvert.DeserializeObject<string>(jsonStringResult);
                                                if (result == "Success")
                                                {
                                                    UserDialogs.Instance.HideLoading();
                                                    // Unlike the iOS text, the Android message asks the
                                                    // user to wait for confirmation.
                                                    await DisplayAlert("Profile Created!", "Your profile was created successfully. Please wait for confirmation.", "Ok");
                                                    #region Save Data in Local SQLLite
                                                    await App.Database.SaveRegisterUserAsync(user);
                                                    #endregion
                                                    // The new root MainPage gets no Detail here, and the
                                                    // bar colours are set on the outer NavigationPage
                                                    // rather than on a detail page.
                                                    Application.Current.MainPage = new NavigationPage(new MainPage()
                                                    {

                                                    })
                                                    {
                                                        BarBackgroundColor = Color.FromHex("#ff054ca1"),
                                                        BackgroundColor = Color.White,
                                                        BarTextColor = Color.White
                                                    };
                                                }
                                                else if (result == "Alraedy Exist")
                                                {
                                                    // On this and the following Android alerts the
                                                    // loader is hidden only after the alert is
                                                    // dismissed, by the call after the switch.
                                                    await DisplayAlert("Alert!", "This phone number is already registered.", "Ok");
                                                }
                                                else
                                                {
                                                    await DisplayAlert("Alert!", "There was some problem. Please contact the Administrator.", "Ok");
                                                }
                                            }
                                            else
                                            {
                                                await DisplayAlert("Alert!", "Service is under maintenance.", "Ok");
                                            }
                                            #endregion

                                        }
                                        else
                                        {
                                            lblErrorCode.Text = "Internet connnection is weak.";
                                        }
                                    }
                                    else
                                    {
                                        lblErrorCode.Text = "No internet connection.";
                                    }
                                }
                                else
                                {
                                    // Reached when the text fields are valid but at least one CNIC
                                    // photo is missing.
                                    lblErrorCode.Text = "Both images required.";
                                }
                            }
                            else
                            {
                                // A filled-in CNIC that does not have 13 digits after dash removal
                                // gets the same message as a missing field.
                                lblErrorCode.Text = "Please provide complete information.";
                            }
                        }
                        else
                        {
                            lblErrorCode.Text = "Please provide complete information.";
                        }
                        break;
                    // On other platforms nothing is validated or sent; the loader is shown and
                    // then hidden straight away.
                    default:
                        break;
                }
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception exc)
            {
                UserDialogs.Instance.HideLoading();
                // Every exception inside the handler ends here with the same message and the
                // loader hidden; nothing is saved and the page stays.
                lblErrorCode.Text = "Something went wrong. Try again.";
            }
        }
        /// <summary>
        /// Captures the CNIC front photo: it is taken with the camera, cropped to a square, shown
        /// in imgFront, and stored in the view model as resized bytes.
        /// </summary>
        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            try
            {
                // The media plugin is initialized before its camera flags are read.
                await CrossMedia.Current.Initialize();
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {

                    await DisplayAlert("No Camera", ":( No camera available.", "OK");
                    return;
                }

                // If the permission check returns false, the handler ends without a message and
                // FImage keeps its previous value.
                if (await MethodUtil.CheckForMediaPermission())
                {
                    // Capture already applies a small photo size, quality 92 compression and
                    // in-camera cropping; the square crop below runs on top of that.
                    var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        AllowCropping = true,
                        DefaultCamera = CameraDevice.Rear,
                        PhotoSize = PhotoSize.Small,
                        CompressionQuality = 92
                    });
                    // The file is null when no photo comes back, for example when the capture is
                    // cancelled; the stored image then stays as it was.
                    if (file != null)
                    {
                        // The square crop writes a new file, and its path, not the original
                        // capture's, is used for both display and upload.
                        CropResult result = await CropImageService.Instance.CropImage(file.Path, CropRatioType.Square);
                        imgFront.Source = ImageSource.FromFile(result.FilePath);
                        // The whole cropped file is read into memory before it is passed to the
                        // platform's IImageResizer.
                        byte[] imageAsBytes = System.IO.File.ReadAllBytes(result.FilePath);
                        //Compress Image Here
                        byte[] resizedImage = DependencyService.Get<IImageResizer>().ResizeImage(imageAsBytes);
                        // The resized bytes, not the file on disk, are what the submit handler
                        // puts into CnicFrontImage.
                        BindingClass.CreateProfileVM.FImage = resizedImage;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Same flow as the front-photo handler, but for the CNIC back: it shows the result in
        /// imgBack and stores the bytes in BImage.
        /// </summary>
        private async void Button_Clicked_2(object sender, EventArgs e)
        {
            try
            {
                await CrossMedia.Current.Initialize();
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {

                    await DisplayAlert("No Camera", ":( No camera available.", "OK");
                    return;
                }

                if (await MethodUtil.CheckForMediaPermission())
                {
                    var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        AllowCropping = true,
                        DefaultCamera = CameraDevice.Rear,
                        PhotoSize = PhotoSize.Small,
                        CompressionQuality = 92
                    });
                    if (file != null)
                    {
                        CropResult result = await CropImageService.Instance.CropImage(file.Path, CropRatioType.Square);
                        // The cropped file's path is shown, so the preview matches the bytes sent
                        // later.
                        imgBack.Source = ImageSource.FromFile(result.FilePath);
                        byte[] imageAsBytes = System.IO.File.ReadAllBytes(result.FilePath);
                        //Compress Image Here
                        byte[] resizedImage = DependencyService.Get<IImageResizer>().ResizeImage(imageAsBytes);
                        // These bytes become CnicBackImage; the Android submit path needs this to
                        // be non-null.
                        BindingClass.CreateProfileVM.BImage = resizedImage;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Clearing the label when an entry gets focus removes the previous submit message as soon
        /// as the user starts correcting a field.
        /// </summary>
        private void Entry_Focused(object sender, FocusEventArgs e)
        {
            lblErrorCode.Text = "";
        }

        private void Entry_Focused_1(object sender, FocusEventArgs e)
        {
            lblErrorCode.Text = "";
        }
        /// <summary>
        /// The CNIC entry clears the same shared label, so whichever field is focused, the old
        /// message disappears.
        /// </summary>
        private void TxtCNIC_Focused(object sender, FocusEventArgs e)
        {
            lblErrorCode.Text = "";
        }
    }
}
