using QuanoVio.Modals;
using QuanoVio.Utilities;
using Refit;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ForexRatesModal : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Builds the list before assigning ItemsSource, because GetCurrencies replaces
        /// BindingClass.LstForexModal with a new list and the view must bind to that instance.
        /// GetCurrencies runs first so ItemsSource gets the list it just built; binding earlier
        /// would show the previous list.
        /// </summary>
        public ForexRatesModal ()
        {
            InitializeComponent();
            GetCurrencies();
            listView.ItemsSource = Utilities.BindingClass.LstForexModal;
            listView.ItemTapped += OnItemSelected;
        }

        /// <summary>
        /// Rebuilds the popup rows from LstRates and marks with "true" every row whose Title
        /// matches a saved selection. IsVisible is a string bound to the checkmark's IsVisible, so
        /// only "true" or "false" are used.
        /// Rows start unchecked, then any whose code is in LstSelectedForexITems is set to "true".
        /// "TRY" maps to icon "TRYC"; every other code to "&lt;code&gt;.png", e.g. "USD" gives
        /// "USD.png".
        /// </summary>
        private void GetCurrencies()
        {
            List<ForexModal> lst = StaticVariables.LstRates.Select(x => new ForexModal()
            {
                IconSource = x.Currency_code == "TRY" ? "TRYC" : x.Currency_code + ".png",
                IsVisible = "false",
                Name = x.Currency_name,
                Title = x.Currency_code,

            }).ToList();
            foreach (ForexItem item in StaticVariables.LstSelectedForexITems)
            {
                // Matches on currency code; a selected item with no matching rate marks nothing.
                lst.Where(x => x.Title == item.Title).ToList().ForEach(y => y.IsVisible = "true");
            }
            Utilities.BindingClass.LstForexModal = lst;
        }

        async void OnClose(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Toggles the tapped currency, rewrites the selection list and database, then rebuilds the
        /// rates screen list.
        /// </summary>
        async void OnItemSelected(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            // Clearing SelectedItem lets the same row be tapped again to toggle it back.
            // Resetting selection keeps the row free to be tapped again.
            listView.SelectedItem = null;
            ForexModal itm = e.Item as ForexModal;
            foreach (ForexModal item in Utilities.BindingClass.LstForexModal)
            {
                // Every row with the tapped Title flips, so duplicate codes in LstRates toggle
                // together.
                if (itm.Title == item.Title)
                {
                    if (item.IsVisible == "false")
                        item.IsVisible = "true";
                    else
                    {
                        item.IsVisible = "false";
                        // Only deselection deletes; selected rows are saved again in the loop
                        // below on every tap.
                        // Removal happens here while the row is still known; saving afterwards
                        // covers only checked rows.
                        await App.Database.DeleteForexRatesItemAsync(new ForexItem() { Title = item.Title, Name = item.Name });
                    }
                }
            }
            var lstRate = Utilities.BindingClass.LstForexModal.Where(x => x.IsVisible == "true").ToList();
            // The selection list is rebuilt from the checkmarked rows, so its order follows
            // LstRates, not tap order.
            // A new list is assigned rather than cleared, so holders of the old reference keep the
            // old selection.
            StaticVariables.LstSelectedForexITems = new List<ForexItem>();
            if (lstRate.Count > 0)
            {
                foreach (ForexModal _item in lstRate)
                {
                    ForexItem fx = new ForexItem
                    {
                        Title = _item.Title,
                        Name = _item.Name,
                    };
                    StaticVariables.LstSelectedForexITems.Add(fx);
                    // Each remaining selection is saved again on every tap, one awaited write per
                    // item.
                    await App.Database.SaveForexRatesItemAsync(fx);
                }
            }


            // With no rates loaded, the screen's ForexItems is left unchanged even though the
            // selection changed.
            if (StaticVariables.LstRates.Count > 0)
            {
                List<ForexItem> lstForeXItems = new List<ForexItem>();
                // Any CurrencyType other than exactly "Buying Rate" shows High; "Buying Rate"
                // shows Low.
                if (Utilities.BindingClass.ForexRatesScreenVM.CurrencyType == "Buying Rate")
                {
                    lstForeXItems = StaticVariables.LstRates.Select(x => new ForexItem()
                    {
                        Name = x.Currency_name,
                        Title = x.Currency_code,
                        IconSource = x.Currency_code == "TRY" ? "TRYC" : x.Currency_code + ".png",
                        Rate = string.Format("{0:0.00}", Convert.ToDouble(x.Low))
                    }).ToList();
                }
                else
                {
                    lstForeXItems = StaticVariables.LstRates.Select(x => new ForexItem()
                    {
                        Name = x.Currency_name,
                        Title = x.Currency_code,
                        IconSource = x.Currency_code == "TRY" ? "TRYC" : x.Currency_code + ".png",
                        Rate = string.Format("{0:0.00}", Convert.ToDouble(x.High))
                    }).ToList();
                }

                // Join keeps LstRates order and yields one entry per matching pair, so an empty
                // selection gives an empty list.
                // Only rates whose code is selected remain, in LstRates order.
                List<ForexItem> filteredList = lstForeXItems.Join(
                                StaticVariables.LstSelectedForexITems,
                                 x => x.Title,
                                 y => y.Title,
                                 (x, y) => x
                              ).ToList();


                Utilities.BindingClass.ForexRatesScreenVM.ForexItems = filteredList;
            }
        }
    }
}
