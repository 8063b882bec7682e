/*
 * Binds the page to a shared view model each time it appears and opens popups through the
 * Rg.Plugins popup stack: the floating button pushes a ForexRatesModal, and the tap handler
 * toggles a DropDownPopup.
 */
using QuanoVio.Control;
using QuanoVio.Utilities;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForexRates : ContentPage
    {
        public ForexRates()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {

            }
        }

        protected override void OnAppearing() {
            base.OnAppearing();

            // Assigned on each appearance rather than in the constructor, so the page uses
            // whatever instance the static property holds at that time.
            BindingContext = BindingClass.ForexRatesScreenVM;

            
        }

        async void FAB_Clicked(object sender, EventArgs e)
        {
            var modal = new ForexRatesModal();

            await PopupNavigation.Instance.PushAsync(modal);
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            
                // While any popup is open, whatever its type, a tap closes only the topmost one;
                // the dropdown opens only when the stack is empty.
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await PopupNavigation.Instance.PopAsync();
                }
                else
                {
                    DropDownPopup popup = new DropDownPopup();

                    await PopupNavigation.Instance.PushAsync(popup);
                }
            
        }
    }
}
