/*
 * Edits the locally stored registration record and sends the changes to the server. On
 * construction the first stored user is read from the local database into a new shared view model
 * in BindingClass.EditProfileVM, which the page binds to; the RegisterUser field keeps the stored
 * values so Save can compare against them. Three tap handlers retake the profile picture and the
 * CNIC front and back photos: each crops, previews and resizes the image into the view model. Save
 * checks the entries for the current platform, then connectivity and server reach, posts the
 * record, and only on an "Updated" reply writes it to the local database and closes the page.
 */
using Acr.UserDialogs;
using QuanoVio.UserModModals;
using QuanoVio.Utilities;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Refit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditProfile : ContentPage
    {
        /// <summary>
        /// Holds the record as loaded from the database, so Save can compare the new CNIC with it
        /// and reuse its IsActive; until GetRegisteredUser finishes, or if no user is stored, this
        /// is the empty instance made here.
        /// </summary>
        RegisterUser RegisterUser = new RegisterUser();
        public EditProfile()
        {
            InitializeComponent();
            // Starts the database read without waiting, so the constructor returns before the view
            // model is filled.
            GetRegisteredUser();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            UserDialogs.Instance.ShowLoading();
            // The view model is filled by GetRegisteredUser, which runs without being awaited from
            // the constructor and binds the page again to the view model it makes, so the entries
            // and Save use the same one even when the page appears before it has run.
            BindingContext = BindingClass.EditProfileVM;
            UserDialogs.Instance.HideLoading();
        }

        private async void GetRegisteredUser()
        {
            // Every stored user is read, but only the first is used.
            List<RegisterUser> user = await App.Database.GetRegisterUser();
            // With an empty list the shared view model and the binding are left as they were, and
            // the RegisterUser field stays empty.
            if(user.Count > 0)
            {
                RegisterUser = user.FirstOrDefault();
                // A new view model replaces the shared one. Because the stored image bytes are
                // copied in, the Android check that both CNIC images are present passes without
                // retaking them when the record already has both.
                BindingClass.EditProfileVM = new EditProfileVM
                {
                    UID = RegisterUser.UID,
                    FirstName = RegisterUser.FirstName,
                    LastName = RegisterUser.LastName,
                    Phone = RegisterUser.PhoneNumber,
                    CNIC = RegisterUser.CNIC,
                    FImage = RegisterUser.CnicFrontImage,
                    BImage = RegisterUser.CnicBackImage,
                    PImage = RegisterUser.ProfilePicture
                };
                // Binds again here because the page may have been bound to the earlier view model
                // in OnAppearing before this read finished.
                BindingContext = BindingClass.EditProfileVM;
            }
        }

        /// <summary>
        /// Profile picture handler: takes a photo, crops it, previews the cropped file and stores a
        /// resized copy in PImage. No changed flag is set, so a new profile picture alone does not
        /// clear the active status in Save.
        /// </summary>
        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            try
            {
                // The media plugin must be initialised before its camera availability properties
                // are read.
                await CrossMedia.Current.Initialize();

                // If either the camera or photo capture is missing, an alert is shown and the view
                // model is left as it was.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("No Camera", ":( No camera available.", "OK");
                    return;
                }

                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    AllowCropping = true,
                    DefaultCamera = CameraDevice.Front,
                    PhotoSize = PhotoSize.Medium,
                    CompressionQuality = 92
                });

                // The plugin returns null when no photo is taken, for example on cancel, and then
                // nothing changes.
                if (file != null)
                {
                    // The preview and the stored bytes both come from the cropped file, so what is
                    // shown matches what is saved.
                    var cropResult = await Xamarians.CropImage.CropImageService.Instance.CropImage(file.Path);
                    imgUserProfile.Source = ImageSource.FromFile(cropResult.FilePath);
                    byte[] imgBytes = System.IO.File.ReadAllBytes(cropResult.FilePath);
                    // The resized bytes from the platform IImageResizer service, not the file, are
                    // what later go to the server and the local database.
                    byte[] resizedImage = DependencyService.Get<QuanoVio.Services.IImageResizer>().ResizeImage(imgBytes);
                    BindingClass.EditProfileVM.PImage = resizedImage;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// CNIC front handler: the same capture, crop and resize flow as the profile picture,
        /// writing to FImage and imgFront.
        /// </summary>
        private async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            try
            {
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("No Camera", ":( No camera available.", "OK");
                    return;
                }

                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    AllowCropping = true,
                    DefaultCamera = CameraDevice.Front,
                    PhotoSize = PhotoSize.Medium,
                    CompressionQuality = 92
                });

                if (file != null)
                {
                    var cropResult = await Xamarians.CropImage.CropImageService.Instance.CropImage(file.Path);
                    imgFront.Source = ImageSource.FromFile(cropResult.FilePath);
                    byte[] imgBytes = System.IO.File.ReadAllBytes(cropResult.FilePath);
                    byte[] resizedImage = DependencyService.Get<QuanoVio.Services.IImageResizer>().ResizeImage(imgBytes);
                    BindingClass.EditProfileVM.FImage = resizedImage;
                    // Marks the front image as replaced; Save then sends the record as inactive.
                    BindingClass.EditProfileVM.FImageChanged = true;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// CNIC back handler: the same flow, writing to BImage and imgBack.
        /// </summary>
        private async void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            try
            {
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("No Camera", ":( No camera available.", "OK");
                    return;
                }

                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    AllowCropping = true,
                    DefaultCamera = CameraDevice.Front,
                    PhotoSize = PhotoSize.Medium,
                    CompressionQuality = 92
                });

                if (file != null)
                {
                    var cropResult = await Xamarians.CropImage.CropImageService.Instance.CropImage(file.Path);
                    imgBack.Source = ImageSource.FromFile(cropResult.FilePath);
                    byte[] imgBytes = System.IO.File.ReadAllBytes(cropResult.FilePath);
                    byte[] resizedImage = DependencyService.Get<QuanoVio.Services.IImageResizer>().ResizeImage(imgBytes);
                    BindingClass.EditProfileVM.BImage = resizedImage;
                    // Marks the back image as replaced, with the same effect on the active status
                    // in Save.
                    BindingClass.EditProfileVM.BImageChanged = true;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// The two platform branches validate differently. iOS checks only that both names are
        /// non-empty. Android also requires a non-empty CNIC of exactly 13 digits and both CNIC
        /// images before any network call.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The loading dialog is hidden on success, after the switch, or in the catch
                // block.
                UserDialogs.Instance.ShowLoading();
                // Only iOS and Android are handled; on any other platform the switch does nothing
                // and the dialog is simply hidden.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        {
                            // The names are compared only with the empty string.
                            if (BindingClass.EditProfileVM.FirstName != "" && BindingClass.EditProfileVM.LastName != "")
                            {
                                // Connectivity is checked in two steps: first the device's network
                                // state, then whether the server address and port answer within
                                // 5000 milliseconds. Each failure sets its own message on
                                // lblErrorCode.
                                if (MethodUtil.CheckConnectivity())
                                {
                                    if (await CrossConnectivity.Current.IsRemoteReachable(StaticVariables.ServerAddress, StaticVariables.port, 5000))
                                    {
                                        // Hyphens are removed before comparing and sending, so
                                        // "12345-1234567-1" becomes "1234512345671".
                                        string cnic = BindingClass.EditProfileVM.CNIC.Replace("-", "");
                                        bool isActive = true;
                                        // The record keeps its stored IsActive only if neither
                                        // CNIC image was retaken and the CNIC matches the stored
                                        // one. For example, a stored "1234512345671" with the
                                        // entry "12345-1234567-1" and no new photos keeps the old
                                        // value, while a changed digit or a retaken image sends
                                        // false.
                                        if (BindingClass.EditProfileVM.FImageChanged || BindingClass.EditProfileVM.BImageChanged || cnic != RegisterUser.CNIC)
                                            isActive = false;
                                        else
                                            isActive = RegisterUser.IsActive;

                                        // Built from the view model rather than from the stored
                                        // record, so every edited field and the current local time
                                        // go to the server.
                                        RegisterUser registerUser = new RegisterUser
                                        {
                                            UID = BindingClass.EditProfileVM.UID,
                                            FirstName = BindingClass.EditProfileVM.FirstName,
                                            LastName = BindingClass.EditProfileVM.LastName,
                                            PhoneNumber = BindingClass.EditProfileVM.Phone,
                                            CNIC = cnic,
                                            CnicFrontImage = BindingClass.EditProfileVM.FImage,
                                            CnicBackImage = BindingClass.EditProfileVM.BImage,
                                            ProfilePicture = BindingClass.EditProfileVM.PImage,
                                            ModifiedDateTime = DateTime.Now,
                                            IsActive = isActive
                                        };
                                        // When Phone equals this literal, IsActive is forced to
                                        // true whatever the rule above decided, and the
                                        // confirmation alert below is skipped.
                                        if (BindingClass.EditProfileVM.Phone == "920000000000")
                                            registerUser.IsActive = true;

                                        // Posts the record through a Refit client built on
                                        // StaticVariables.APILinkXPRT. Any status other than 200
                                        // shows the maintenance alert.
                                        HttpResponseMessage response = await RestService.For<IRefitData>(StaticVariables.APILinkXPRT).PostRegisterUser(registerUser, true);
                                        if (response.StatusCode == HttpStatusCode.OK)
                                        {
                                            string responseBody = await response.Content.ReadAsStringAsync();
                                            // The body is a JSON string. Any value other than
                                            // "Updated" shows the administrator alert, and the
                                            // local record is not changed.
                                            if (JsonConvert.DeserializeObject<string>(responseBody) == "Updated")
                                            {
                                                if (BindingClass.EditProfileVM.Phone != "920000000000")
                                                    await DisplayAlert("Alert!", "You have updated your registration information. \n Please wait for confirmation.", "Ok");

                                                // The local copy is written only after the server
                                                // confirms the update, and the page then closes.
                                                await App.Database.SaveRegisterUserAsync(registerUser);
                                                await Navigation.PopAsync();
                                                UserDialogs.Instance.HideLoading();
                                            }
                                            else
                                                await DisplayAlert("Alert!", "There was some problem. Please contact the Administrator.", "Ok");
                                        }
                                        else
                                            await DisplayAlert("Alert!", "Service is under maintenance.", "Ok");
                                    }
                                    else
                                        lblErrorCode.Text = "Weak internet connection.";
                                }
                                else
                                    lblErrorCode.Text = "No internet connection.";
                            }
                            else
                                lblErrorCode.Text = "Please provide complete information.";
                        }
                        break;
                    case Device.Android:
                        {
                            // Android also requires a non-empty CNIC entry.
                            if (BindingClass.EditProfileVM.FirstName != "" && BindingClass.EditProfileVM.LastName != "" && BindingClass.EditProfileVM.CNIC != "")
                            {
                                string cnic = BindingClass.EditProfileVM.CNIC.Replace("-", "");
                                // The length is counted after removing hyphens: "12345-123456-1"
                                // leaves 12 characters and gets the incomplete-information
                                // message.
                                if (cnic.Length == 13)
                                {
                                    // Both images are needed, either loaded from the stored record
                                    // or taken in this session.
                                    if (BindingClass.EditProfileVM.FImage != null && BindingClass.EditProfileVM.BImage != null)
                                    {
                                        if (MethodUtil.CheckConnectivity())
                                        {
                                            if (await CrossConnectivity.Current.IsRemoteReachable(StaticVariables.ServerAddress, StaticVariables.port, 5000))
                                            {
                                                bool isActive = true;
                                                // The same active-status rule as on iOS. On Android,
                                                // though, the phone literal does not force IsActive
                                                // to true, and no wait-for-confirmation alert is
                                                // shown.
                                                if (BindingClass.EditProfileVM.FImageChanged || BindingClass.EditProfileVM.BImageChanged || cnic != RegisterUser.CNIC)
                                                    isActive = false;
                                                else
                                                    isActive = RegisterUser.IsActive;
                                                RegisterUser registerUser = new RegisterUser
                                                {
                                                    UID = BindingClass.EditProfileVM.UID,
                                                    FirstName = BindingClass.EditProfileVM.FirstName,
                                                    LastName = BindingClass.EditProfileVM.LastName,
                                                    PhoneNumber = BindingClass.EditProfileVM.Phone,
                                                    CNIC = cnic,
                                                    CnicFrontImage = BindingClass.EditProfileVM.FImage,
                                                    CnicBackImage = BindingClass.EditProfileVM.BImage,
                                                    ProfilePicture = BindingClass.EditProfileVM.PImage,
                                                    ModifiedDateTime = DateTime.Now,
                                                    IsActive = isActive
                                                };

                                                // The same post and the same response handling as on
                                                // iOS.
                                                HttpResponseMessage response = await RestService.For<IRefitData>(StaticVariables.APILinkXPRT).PostRegisterUser(registerUser, true);
                                                if (response.StatusCode == HttpStatusCode.OK)
                                                {
                                                    string responseBody = await response.Content.ReadAsStringAsync();

                                                    if (JsonConvert.DeserializeObject<string>(responseBody) == "Updated")
                                                    {
                                                        await App.Database.SaveRegisterUserAsync(registerUser);
                                                        await Navigation.PopAsync();
                                                        UserDialogs.Instance.HideLoading();
                                                    }
                                                    else
                                                        await DisplayAlert("Alert!", "There was some problem. Please contact the Administrator.", "Ok");
                                                }
                                                else
                                                    await DisplayAlert("Alert!", "Service is under maintenance.", "Ok");
                                            }
                                            else
                                                lblErrorCode.Text = "Weak internet connection.";
                                        }
                                        else
                                            lblErrorCode.Text = "No internet connection.";
                                    }
                                    else
                                        lblErrorCode.Text = "Both images required.";
                                }
                                else
                                    lblErrorCode.Text = "Please provide complete information.";
                            }
                            else
                                lblErrorCode.Text = "Please provide complete information.";
                        }
                        break;
                }
                // Reached on every path that does not throw, including each validation message, so
                // the dialog always closes once the switch is done.
                UserDialogs.Instance.HideLoading();

            }catch(Exception ex)
            {
                // Any exception thrown during save closes the loading dialog and says so. Nothing
                // is sent to the local database, and the page stays open.
                UserDialogs.Instance.HideLoading();
                lblErrorCode.Text = "Something went wrong. Try again.";
            }
        }
    }
}
