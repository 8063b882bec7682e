/*
 * Shows a popup list of currency options from BindingClass.PopupModalVMCurrencyConvertere. Tapping
 * one flags only the entries with the same Name as visible, stores that Name in
 * BindingClass.currenciesModel.CurrencyType and calls MethodUtil.ConvertCurrencies. The popup
 * closes after every tap, including one with no item.
 */
using QuanoVio.Modals;
using QuanoVio.Utilities;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DropDownPopupCurrencyConverter : PopupPage
    {
        public DropDownPopupCurrencyConverter()
        {
            InitializeComponent();
            listView.ItemsSource = BindingClass.PopupModalVMCurrencyConvertere;
            listView.ItemTapped += OnItemSelected;
        }

        private async void OnItemSelected(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                listView.SelectedItem = null;
                var selectedObject = e.Item as PopupModalVM;
                // Flags are reset before the match loop, so a previous choice never stays marked
                // alongside the new one.
                BindingClass.PopupModalVMCurrencyConvertere.ForEach(x => x.IsVisible = false);
                foreach (PopupModalVM item in BindingClass.PopupModalVMCurrencyConvertere)
                {
                    if (selectedObject.Name == item.Name)
                    {
                        item.IsVisible = true;
                    }
                }

                BindingClass.currenciesModel.CurrencyType= selectedObject.Name;

                MethodUtil.ConvertCurrencies();
            }
            await PopupNavigation.Instance.PopAsync(true);

        }
    }
}
