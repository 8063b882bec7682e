/*
 * Lists currencies in a popup and writes the tapped one into the shared order view model. Each
 * appearance rebuilds the list from the stored rates or from a fixed set of four codes, chosen by
 * the selected product. A tap stores the code and image name, then converts and closes.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuanoVio.UserModModals;
using QuanoVio.Utilities;
namespace QuanoVio.UserModViews.PopupModals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductCurrenciesPopup : PopupPage
    {
        public ProductCurrenciesPopup()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            GetCurrencies();
        }

        private void GetCurrencies()
        {
            var obj = new List<ProductCurrenciesPopupVM>();
            // A selected product containing FC gets one row per stored rate entry; any other
            // product gets the fixed list below.
            if (BindingClass.CreateOrderVM.SelectedProduct.Contains("FC"))
            {
                // Image names are the code plus .png, except TRY, which maps to TRYC with no
                // extension.
                obj = StaticVariables.LstRates.Select(x => new ProductCurrenciesPopupVM()
                {
                    Img = x.Currency_code == "TRY" ? "TRYC" : x.Currency_code + ".png",
                    CurrencyCode = x.Currency_code
                }).ToList();
                listView.ItemsSource = obj;

            }
            else
            {
                obj.Add(new ProductCurrenciesPopupVM() { CurrencyCode = "USD", Img = "USD.png" });
                obj.Add(new ProductCurrenciesPopupVM() { CurrencyCode = "GBP", Img = "GBP.png" });
                obj.Add(new ProductCurrenciesPopupVM() { CurrencyCode = "AUD", Img = "AUD.png" });
                obj.Add(new ProductCurrenciesPopupVM() { CurrencyCode = "EUR", Img = "EUR.png" });
                listView.ItemsSource = obj;
                // The fixed four-row list is given a height of 150.
                listView.HeightRequest = 150;

            }
        }

        private async void OnItemSelected(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                var item = e.Item as ProductCurrenciesPopupVM;
                BindingClass.CreateOrderVM.TitleCurrency = item.CurrencyCode;
                BindingClass.CreateOrderVM.ImgCurrency = item.Img;
                // The new currency is set first, and the conversion is awaited before the popup
                // closes.
                await MethodUtil.ConvertPlaceOrderCurrencyAsync();
                await PopupNavigation.Instance.PopAsync(true);
            }
        }
    }
}
