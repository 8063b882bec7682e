/*
 * Shows the currencies from StaticVariables.LstRates in a popup list for picking the right-hand
 * currency. A tap copies the chosen entry into the shared BindingClass.currenciesModel, calls
 * MethodUtil.ConvertCurrencies, then closes the popup.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using QuanoVio.Utilities;
using QuanoVio.ViewModal;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListViewPageRight : PopupPage
    {

        public ListViewPageRight()
        {
            InitializeComponent();
           
            // The list is built once, when the page is created.
            this.listView.ItemsSource = GetCurrencies();
            this.listView.ItemTapped += OnItemSelected;
        }
        private List<Currencies> GetCurrencies()
        {
            return StaticVariables.LstRates.Select(x => new Currencies()
            {
                IconSource = x.Currency_code == "TRY" ? "TRYC" : x.Currency_code + ".png",
                Name = x.Currency_name,
                Title = x.Currency_code
            }).ToList();
        }
        private async void OnClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }
        async void OnItemSelected(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                Currencies item = e.Item as Currencies;
                BindingClass.currenciesModel.IconSourceRight = item.IconSource;
                BindingClass.currenciesModel.TitleRight = item.Title;
                BindingClass.currenciesModel.NameRight = item.Name;
                // Called only after all three right-hand fields are updated.
                MethodUtil.ConvertCurrencies();
            }
            // The popup closes even when the tapped item is null.
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
    
}
