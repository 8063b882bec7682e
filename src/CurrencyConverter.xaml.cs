/*
 * Runs a currency conversion page whose state lives in the shared BindingClass.currenciesModel
 * object: the page binds to it on appearing, and handlers that change the left amount or swap the
 * two currencies write into that model, then call MethodUtil.ConvertCurrencies to refresh the
 * result. Keypad buttons build the left amount as a string one character at a time, and a delete
 * button trims it. Tap gestures open popup pickers or swap the sides. Each handler swallows any
 * exception, so a failure ends it silently, possibly after part of the model has already been
 * changed.
 */
using Acr.UserDialogs;
using QuanoVio.Utilities;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace QuanoVio {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CurrencyConverter : ContentPage {

        public CurrencyConverter() {
            InitializeComponent();
        }
        protected override void OnAppearing() {
            base.OnAppearing();
            // The binding is set on every appearance, then a conversion runs so the page shows a
            // current result when it opens.
            this.BindingContext = BindingClass.currenciesModel;
            MethodUtil.ConvertCurrencies();
        }
        protected override void OnDisappearing() {
            base.OnDisappearing();
        }

        async private void CurrencyTypeGesture(object sender, EventArgs e) {
            try {
                // If any popup is open, this tap closes the top one instead of opening another, so
                // the gesture toggles the dropdown.
                if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0) {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                    return;
                }
                DropDownPopupCurrencyConverter dropdown = new DropDownPopupCurrencyConverter();
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(dropdown, true);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Opens the left-side picker popup. It does not convert here, because the model itself is
        /// not changed by this handler.
        /// </summary>
        async private void TapGestureRecognizer_Tapped(object sender, EventArgs e) {
            try {
                ListViewPageLeft listViewPageLeft = new ListViewPageLeft();
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(listViewPageLeft, true);
            }
            catch (Exception) { }
        }

        async private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e) {
            try {
                ListViewPageRight listViewPageRight = new ListViewPageRight();
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(listViewPageRight, true);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Swaps icon, title and name between the two sides through temporaries; the entered amount
        /// CurrencyLeft stays on the left and is converted against the new pair.
        /// </summary>
        private void TapGestureRecognizer_Tapped_2(object sender, EventArgs e) {
            try {
                var iconSourceTemp = BindingClass.currenciesModel.IconSourceLeft;
                var titleTemp = BindingClass.currenciesModel.TitleLeft;
                var nameTemp = BindingClass.currenciesModel.NameLeft;
                BindingClass.currenciesModel.IconSourceLeft = BindingClass.currenciesModel.IconSourceRight;
                BindingClass.currenciesModel.TitleLeft = BindingClass.currenciesModel.TitleRight;
                BindingClass.currenciesModel.NameLeft = BindingClass.currenciesModel.NameRight;
                BindingClass.currenciesModel.IconSourceRight = iconSourceTemp;
                BindingClass.currenciesModel.TitleRight = titleTemp;
                BindingClass.currenciesModel.NameRight = nameTemp;
                MethodUtil.ConvertCurrencies();
            }
            catch (Exception) { }
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e) {
            try {
                MethodUtil.ConvertCurrencies();
            }
            catch (Exception) { }
        }
        private void Button_Clicked(object sender, EventArgs e) {
            try {
                var button = sender as Button;
                // Any non-zero selection counts, and the tapped key replaces the whole amount.
                if (entryLeft.SelectionLength != 0) {//When whole text is selected
                    BindingClass.currenciesModel.CurrencyLeft = button.Text;
                    MethodUtil.ConvertCurrencies();
                }
                else if (BindingClass.currenciesModel.CurrencyLeft == "0" || BindingClass.currenciesModel.CurrencyLeft == "") {
                    // Starting from "0" or empty, a digit replaces the text, while "." is
                    // appended, so "0" becomes "0.".
                    if (button.Text == ".")
                        BindingClass.currenciesModel.CurrencyLeft = BindingClass.currenciesModel.CurrencyLeft + button.Text;
                    else
                        BindingClass.currenciesModel.CurrencyLeft = button.Text;
                    MethodUtil.ConvertCurrencies();
                }
                else {
                    // The dot count is checked on the result before it is stored, so "12.5" plus
                    // "." would hold two dots and is refused.
                    if ((BindingClass.currenciesModel.CurrencyLeft + button.Text).Count(f => f == '.') < 2)//Validation to avoid multiple dots
                    {
                        BindingClass.currenciesModel.CurrencyLeft = BindingClass.currenciesModel.CurrencyLeft + button.Text;
                    }
                    else {
                        UserDialogs.Instance.Alert(
                            new AlertConfig {
                                Title = "Invalid Input String!",
                                OkText = "OK"
                            });
                    }
                    // Runs after a refused key too, recomputing from the unchanged amount.
                    MethodUtil.ConvertCurrencies();
                }
            }
            catch (Exception) { }
        }

        private void Button_Clicked_1(object sender, EventArgs e) {
            try {
                // With a selection, delete resets the amount to "0" rather than to an empty
                // string.
                if (entryLeft.SelectionLength != 0) {//When whole text is selected
                    BindingClass.currenciesModel.CurrencyLeft = "0";
                    MethodUtil.ConvertCurrencies();
                }
                else {
                    if (BindingClass.currenciesModel.CurrencyLeft != "" && BindingClass.currenciesModel.CurrencyLeft != "0") {
                        // Drops the last character, so "12" becomes "1", while a single character
                        // such as "7" becomes "0" and the amount is never left empty.
                        if (BindingClass.currenciesModel.CurrencyLeft.Length != 1) {
                            BindingClass.currenciesModel.CurrencyLeft = BindingClass.currenciesModel.CurrencyLeft.Substring(0, BindingClass.currenciesModel.CurrencyLeft.Length - 1);
                        }
                        else {
                            BindingClass.currenciesModel.CurrencyLeft = "0";
                        }
                        MethodUtil.ConvertCurrencies();
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Releases focus as soon as the entry gains it.
        /// </summary>
        private void MyEntry_Focused(object sender, FocusEventArgs e) {
            (sender as Entry).Unfocus();
        }
    }
}
