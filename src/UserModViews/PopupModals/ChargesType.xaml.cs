/*
 * A popup that lists the two charges types. Tapping one stores its text on the shared order view
 * model, waits for the order amount to be converted again, and only then closes the popup.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuanoVio.Utilities;

namespace QuanoVio.UserModViews.PopupModals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChargesType : PopupPage
    {
        /// <summary>
        /// Educational charges are charges type 1 (ChargesAmountE), Personal charges type 2
        /// (ChargesAmountP).
        /// </summary>
        public ChargesType()
        {
            InitializeComponent();
            listView.ItemsSource = new List<string> { "Educational", "Personal" };
        }

        private async void OnItemSelected(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                // The tapped item is one of the two strings set in the constructor, so the cast
                // yields "Educational" or "Personal".
                BindingClass.CreateOrderVM.SelectedChargesType = e.Item as string;
                await MethodUtil.ConvertPlaceOrderCurrencyAsync();
                await PopupNavigation.Instance.PopAsync(true);
            }
        }
    }
}
