/*
 * Shows a page whose data comes from a shared view model, with three tap handlers that each open a
 * different popup page over it through the Rg.Plugins.Popup navigation stack.
 */
using System;


using Xamarin.Forms;

namespace QuanoVio
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SendRemittance : ContentPage
    {
        public SendRemittance()
        {
           
            InitializeComponent();
            
        }

 
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The binding context is set each time the page appears rather than in the
            // constructor, so it picks up whatever object BindingClass.SendRemittancVM holds at
            // that moment.
            BindingContext = QuanoVio.Utilities.BindingClass.SendRemittancVM;
        }




        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                //Navigate modal page
                MoneyGramSend MoneyGramptype = new MoneyGramSend();


                // A new popup instance is created on every tap, so no state carries over between
                // openings; any exception from construction or the push is caught and ignored.
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(MoneyGramptype);
            }
            catch (Exception) { }
           
        }

        async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            try
            {
                //Navigate modal page
                TelegraphicTransfer TelegraphicTransferptype = new TelegraphicTransfer();


                // Same pattern as the previous handler, opening TelegraphicTransfer instead.
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(TelegraphicTransferptype);
            }
            catch (Exception) { }
        }

        async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
             try
            {
             // Navigate modal page
            WesternUnionReceive WesternUnionptype = new WesternUnionReceive();

            // Awaiting the push keeps any failure from it inside the try block.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(WesternUnionptype);
            }
            catch (Exception) { }
        }
    }
}
