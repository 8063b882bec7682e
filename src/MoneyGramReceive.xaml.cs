/*
 * Shows a popup bound to the shared money-gram view model, with the first stored image of one
 * matching client. Each time the page appears, it rebinds and looks that image up. Two tap
 * handlers close every open popup. A third closes them and then makes a branch locator the app's
 * root page.
 */
using QuanoVio.Utilities;
using QuanoVio.ViewModal;
using Rg.Plugins.Popup.Services;
using System;
using System.CodeDom.Compiler;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MoneyGramReceive 
	{
		public MoneyGramReceive ()
		{
			InitializeComponent ();
		}
        

        protected override void OnAppearing()
        {
            base.OnAppearing();


           
                // The context is reassigned from the static BindingClass on every appearance, so
                // the page shows whatever view model is current at that moment.
                BindingContext = BindingClass.moneyGramVM;

            if (BindingClass.clientVMs.Count > 0)
            {

                // Find returns the first client with type 2 and record 1, or null when none
                // matches.
                ClientVM clientVMOBJ = BindingClass.clientVMs.Find(x => x.Fk_ClientType == 2 && x.Fk_ClientRecord == 1);
                if (clientVMOBJ != null)
                {
                    if (clientVMOBJ.ImageByte.Count > 0)
                    {
                        // Only the first byte array is used, even when the client has several
                        // images.
                        byte[] img_byte = clientVMOBJ.ImageByte[0];
                        Stream myStream = new MemoryStream(img_byte);
                        // The factory lambda returns the MemoryStream created just above.
                        Xamarin.Forms.ImageSource imageSource = Xamarin.Forms.ImageSource.FromStream(() => myStream);
                        this.img.Source = imageSource;
                    }
                }
                
            }


        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();


        }

        async void OnClose(object sender, EventArgs e)
        {
            // PopAllAsync closes the whole popup stack, not only this page.
            await PopupNavigation.Instance.PopAllAsync();
        }


        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAllAsync();
        }


        async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {

           

            try
            {
                await PopupNavigation.Instance.PopAllAsync();

                // Assigning MainPage replaces the root page instead of pushing onto it, so the
                // previous navigation stack is dropped.
                Application.Current.MainPage = new MainPage
                {
                    Detail = new NavigationPage(new BranchLocator())
                    {
                        Title = "Branch Locator",
                        BarBackgroundColor = Color.FromHex("#ff054ca1"),
                        BackgroundColor = Color.White,
                        BarTextColor = Color.FromHex("#ffffff"),
                    }
                };

                


            }
            catch (Exception c)
            {

            }

            
        }

    }
}
