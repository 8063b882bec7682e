/*
 * Bindable state for the forex rates screen. Each property raises PropertyChanged under its own
 * name, which CallerMemberName supplies, and only when the new value differs from the old. The
 * list and the web source compare by reference; strings and the flag compare by value.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using QuanoVio.Utilities;
using Xamarin.Forms;

namespace QuanoVio.ViewModal
{
    /// <summary>
    /// State of the Forex Rates screen. Pulling the list runs RefreshCommand, which loads the rates
    /// again and then stops the spinner.
    /// </summary>
    public class ForexRatesScreenVM : INotifyPropertyChanged
    {
        private List<ForexItem> forexItems = new List<ForexItem>();
        private string dateTimeLastUpdated;
        private string remainingTime;
        private string currencyType;
        private HtmlWebViewSource disclaimertext;
        private bool isRefreshing;
        public List<ForexItem> ForexItems
        {
            get { return forexItems; }
            // This compares references. Assigning a new list raises the change, but adding items
            // to the current list does not, so a bound view would not see them.
            set { if (forexItems != value) { forexItems = value; OnPropertyChanged(); } }
        }
        public string DateTimeLastUpdated
        {
            get { return dateTimeLastUpdated; }
            set { if (dateTimeLastUpdated != value) { dateTimeLastUpdated = value; OnPropertyChanged(); } }
        }
        public string RemainingTime
        {
            get { return remainingTime; }
            set { if (remainingTime != value) { remainingTime = value; OnPropertyChanged(); } }
        }
        public string CurrencyType
        {
            get { return currencyType; }
            set { if (currencyType != value) { currencyType = value; OnPropertyChanged(); } }
        }
        public HtmlWebViewSource Disclaimertext
        {
            get { return disclaimertext; }
            set { if (disclaimertext != value) { disclaimertext = value; OnPropertyChanged(); } }
        }
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set { if (isRefreshing != value) { isRefreshing = value; OnPropertyChanged(); } }
        }
        /// <summary>
        /// Each read of this property builds a new Command, so a binding keeps the instance it
        /// read. IsRefreshing goes false only after GetRates has completed, so the spinner covers
        /// the whole load.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () =>
        {
            await MethodUtil.GetRates();
            IsRefreshing = false;
        });
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
