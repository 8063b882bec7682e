/*
 * Popup that binds to the shared outward MoneyGram view model and shows a stored client image when
 * one matches. The image comes from the first client record with type 2 and record 2, using that
 * record's first byte array. The close handler and both tap handlers dismiss every open popup, and
 * one of them then replaces the application's root page with a master-detail page opened on the
 * branch locator.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using QuanoVio.Utilities;
using Xamarin.Forms;
using Acr.UserDialogs;

using Xamarin.Forms.Xaml;
using System.IO;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoneyGramSend : PopupPage
    {
        public MoneyGramSend()
        {
            InitializeComponent();
         
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Rebound on every appearance, so the page reflects whatever the shared view model
            // holds at that moment.
            this.BindingContext = BindingClass.MoneyGramOutwardVM;
            if (BindingClass.clientVMs.Count > 0)
            {
                var recordData = BindingClass.clientVMs.Find(x => x.Fk_ClientType == 2 && x.Fk_ClientRecord == 2);
                // If no record matches, or it holds no images, the image keeps its current source.
                if (recordData != null && recordData.ImageByte.Count > 0)
                {
                    var imageData = recordData.ImageByte[0];
                    var stream = new MemoryStream(imageData);
                    var imgsource = ImageSource.FromStream(() => { return stream; });
                    img.Source = imgsource;

                }
            }

        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        async void OnClose(object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PopAllAsync();
        }


        async void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PopAllAsync();

        }
        async void TapGestureRecognizer_Tapped_1(System.Object sender, System.EventArgs e)
        {
            try
            {
                await PopupNavigation.Instance.PopAllAsync();
                var pages = Application.Current;
                // Popups are cleared first so none stays on top of the new root page.
                pages.MainPage = new MainPage
                {
                    Detail = new NavigationPage(new BranchLocator())
                    {
                        Title = "Branch Locator",
                        BarBackgroundColor = Color.FromHex("#ff054ca1"),
                        BackgroundColor = Color.White,
                        BarTextColor = Color.FromHex("#ffffff")
                    }
                };
            }
            catch (Exception)
            {


            }
        }
    }
}
