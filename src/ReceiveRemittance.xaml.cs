/*
 * Lets the user choose a provider for receiving a remittance. Each tap handler shows a loading
 * indicator, pushes that provider's popup through the popup navigation stack, then hides the
 * indicator. The three handlers repeat the same sequence. Each time the page appears, its binding
 * context is taken from a shared view model.
 */
using QuanoVio.Utilities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiveRemittance : ContentPage
    {
        public ReceiveRemittance()
        {
            InitializeComponent();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Assigned on every appearance rather than in the constructor, so the page binds to
            // whatever instance BindingClass holds at that moment.
            BindingContext = BindingClass.ReceiveRemittanceVM;
        }


        async private void TapGestureRecognizer_Tapped(object sender, EventArgs e)//WesterUnion
        {
            try
            {

                 UserDialogs.Instance.ShowLoading(null, null);

                
                WesternUnionReceive wur = new WesternUnionReceive();
                // Awaiting the animated push keeps the loading indicator visible until the popup
                // is shown.
                await PopupNavigation.Instance.PushAsync(wur, true);

                UserDialogs.Instance.HideLoading();


            }
            catch (Exception es)
            {
                // Hiding here too keeps the indicator from staying on screen when creating or
                // pushing the popup throws; the exception itself is discarded.
                UserDialogs.Instance.HideLoading(); 
            }


        }

        async private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)//MoneyGram
        {
            try
            {

                UserDialogs.Instance.ShowLoading(null, null);

                MoneyGramReceive mgr = new MoneyGramReceive();
                await PopupNavigation.Instance.PushAsync(mgr, true);

                UserDialogs.Instance.HideLoading();

            }
            catch (Exception es)
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Same sequence as the two handlers above, for the third provider's popup.
        /// </summary>
        async private void TapGestureRecognizer_Tapped_2(object sender, EventArgs e) 
        {
            try
            {

                UserDialogs.Instance.ShowLoading(null, null);


                RiaReceive rr = new RiaReceive();
                await PopupNavigation.Instance.PushAsync(rr, true);

                UserDialogs.Instance.HideLoading();

            }
            catch (Exception es)
            {
                UserDialogs.Instance.HideLoading();
            }

        }



    }
}
