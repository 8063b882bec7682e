/*
 * Shows a popup list of rate-type options and keeps the chosen one in sync with
 * BindingClass.ForexRatesScreenVM.CurrencyType. The constructor binds the shared
 * BindingClass.PopupModalVMs list and flags the entry whose Name equals the current type. Tapping
 * an entry moves the flag to that entry and stores its Name as the new type. It then rebuilds the
 * screen's ForexItems from StaticVariables.LstRates, using either the Low or the High rate, keeps
 * only currencies whose codes appear in StaticVariables.LstSelectedForexITems, and closes the
 * popup.
 */
using QuanoVio.Modals;
using QuanoVio.Utilities;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DropDownPopup : PopupPage
    {
        public DropDownPopup()
        {
            InitializeComponent();
            listView.ItemsSource = BindingClass.PopupModalVMs;
          
            var currencyType = BindingClass.ForexRatesScreenVM.CurrencyType;
            // Every flag is cleared first, so after the loop only entries named exactly like the
            // current type are visible; if none match, none are.
            BindingClass.PopupModalVMs.ForEach(x => x.IsVisible = false);
            foreach (PopupModalVM item in BindingClass.PopupModalVMs)
            {
                if (currencyType == item.Name)
                {
                    item.IsVisible = true;
                }
            }
            listView.ItemTapped += OnItemSelected;
        }

        private async void OnItemSelected(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                listView.SelectedItem = null;
                var selectedObject = e.Item as PopupModalVM;
                BindingClass.PopupModalVMs.ForEach(x => x.IsVisible = false);
                foreach (PopupModalVM item in BindingClass.PopupModalVMs)
                {
                    if (selectedObject.Name == item.Name)
                    {
                        item.IsVisible = true;
                    }
                }

                BindingClass.ForexRatesScreenVM.CurrencyType = selectedObject.Name;
                var lst = new List<ForexItem>();
                // "Buying Rate" takes each rate's Low value and any other type takes its High
                // value; either is shown with two decimals, so 3.456 becomes "3.46".
                if (BindingClass.ForexRatesScreenVM.CurrencyType == "Buying Rate")
                {
                    lst = StaticVariables.LstRates.Select(x => new ForexItem() { Name = x.Currency_name, Title = x.Currency_code, IconSource = x.Currency_code == "TRY" ? "TRYC" : x.Currency_code + ".png", Rate = string.Format("{0:0.00}", Convert.ToDouble(x.Low)) }).ToList();
                }
                else
                {
                    lst = StaticVariables.LstRates.Select(x => new ForexItem() { Name = x.Currency_name, Title = x.Currency_code, IconSource = x.Currency_code == "TRY" ? "TRYC" : x.Currency_code + ".png", Rate = string.Format("{0:0.00}", Convert.ToDouble(x.High)) }).ToList();
                }
             
                // The inner join on currency code keeps the LstRates order and drops currencies
                // not in the selected list.
                var newlst = (from x in lst
                              join y in StaticVariables.LstSelectedForexITems
                              on x.Title equals y.Title
                              select x).ToList();
                BindingClass.ForexRatesScreenVM.ForexItems = newlst;
            }

            await PopupNavigation.Instance.PopAsync(true);

        }
    }
}
