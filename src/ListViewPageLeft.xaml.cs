/*
 * Shows a popup list of currencies built from the shared rate list. Tapping one copies its icon,
 * code and name into the left-side fields of the shared currency model, reruns the conversion, and
 * closes the popup.
 */
using QuanoVio.Utilities;
using QuanoVio.ViewModal;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListViewPageLeft : PopupPage
    {
        public ListViewPageLeft()
        {
            InitializeComponent();
            // The source is filled once here, so rates added to the list later appear only in a
            // newly created page.
            listView.ItemsSource = GetCurrencies();
            listView.ItemTapped += OnItemSelected;
        }
        /// <summary>
        /// The code "TRY" maps to the icon "TRYC" with no ".png" suffix; every other code maps to
        /// code plus ".png".
        /// </summary>
        private List<Currencies> GetCurrencies() => Utilities.StaticVariables.LstRates.Select(x => new Currencies
        {
            IconSource = x.Currency_code == "TRY" ? "TRYC" : x.Currency_code + ".png",
            Name = x.Currency_name,
            Title = x.Currency_code,
        }).ToList();
        async void OnClose(object sender, EventArgs e) => await PopupNavigation.Instance.PopAsync();

        async void OnItemSelected(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                var moveItem = e.Item as Currencies;
                BindingClass.currenciesModel.IconSourceLeft = moveItem.IconSource;
                BindingClass.currenciesModel.TitleLeft = moveItem.Title;
                BindingClass.currenciesModel.NameLeft = moveItem.Name;
                // Runs only after all three left fields are set, so the conversion sees the new
                // selection.
                MethodUtil.ConvertCurrencies();
            }
            // The popup closes even when the tapped item is null.
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
