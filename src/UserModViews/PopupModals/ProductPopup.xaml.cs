/*
 * A popup that lists four product names for the shared order view model in
 * BindingClass.CreateOrderVM. Its tap handler writes the chosen product there and sets whether the
 * charges-type picker shows. It then waits for the currency conversion before it pops itself.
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
    public partial class ProductPopup : PopupPage
    {
        public ProductPopup()
        {
            InitializeComponent();
            listView.ItemsSource = new List<string> { "FC Selling", "FC Buying", "Telegraphic Transfer", "Demand Draft" };
        }

        /// <summary>
        /// Sets the product, shows the charges type for the products that carry charges, and
        /// converts the amount again.
        /// </summary>
        private async void OnItemSelected(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                var product = e.Item as string;
                BindingClass.CreateOrderVM.SelectedProduct = product;
                // This is an exact, case-sensitive match, so it holds only for the two list
                // strings. Choosing FC Selling or FC Buying after Demand Draft sets the flag back
                // to false.
                BindingClass.CreateOrderVM.ChargesTypePickerVisible = product == "Telegraphic Transfer" || product == "Demand Draft";
                await MethodUtil.ConvertPlaceOrderCurrencyAsync();
                await PopupNavigation.Instance.PopAsync(true);
            }
        }
    }
}
