/*
 * View models for the contact list, the news list and the branch locator. Each keeps private
 * fields behind properties whose setters raise PropertyChanged only when the value changes, with
 * the name filled in by CallerMemberName. The news model also has a refresh command that awaits
 * GetNewsAndPromotions(true) before clearing IsRefreshing. All of the branch locator's state is
 * text, colours included, so the bound views read these strings as given.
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
    /// The offices listed on the Contact us page.
    /// </summary>
    public class ContactUsVMPage : INotifyPropertyChanged
    {
        /// <summary>
        /// This starts as an empty list rather than null, so a bound list shows no rows before data
        /// is assigned.
        /// </summary>
        private List<ContactUsVM> contactUsVM = new List<ContactUsVM>();
        public List<ContactUsVM> ContactUsVM
        {
            get { return contactUsVM; }
            // Only a new list instance raises PropertyChanged. Changes made inside the current
            // list reach no binding.
            set { if (contactUsVM != value) { contactUsVM = value; OnPropertyChanged(); } }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// When a setter calls this without an argument, CallerMemberName fills in that setter's
        /// property name at compile time. With no listener attached, the null-conditional skips the
        /// call.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The news list; pulling it asks the server again, then stops the spinner.
    /// </summary>
    public class NewsAndPromotionsVMPage : INotifyPropertyChanged
    {
        private List<NewsAndPromotionsVM> newsAndPromotionsVMs = new List<NewsAndPromotionsVM>();
        private bool isRefreshing;
        public List<NewsAndPromotionsVM> NewsAndPromotionsVMs
        {
            get { return newsAndPromotionsVMs; }
            set { if (newsAndPromotionsVMs != value) { newsAndPromotionsVMs = value; OnPropertyChanged(); } }
        }
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set { if (isRefreshing != value) { isRefreshing = value; OnPropertyChanged(); } }
        }
        /// <summary>
        /// A new Command is built on each read. The list's pull sets IsRefreshing, and this lambda
        /// sets it back to false once GetNewsAndPromotions(true) completes, which raises
        /// PropertyChanged and ends the spinner.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () =>
        {
            await MethodUtil.GetNewsAndPromotions(true);
            IsRefreshing = false;
        });
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// State of the branch locator's panels: visibilities ("True"/"False"), colours and the texts shown.
    /// </summary>
    public class BranchLocatorPageVM : INotifyPropertyChanged
    {
        /// <summary>
        /// The visibility fields start as null, so a view bound to them gets null until a value is
        /// assigned.
        /// </summary>
        private string pinClickDetailVisible;
        private string nearestBranchDetailVisible;
        private string btnGoThereVisible;
        private string nBranchBackground;
        /// <summary>
        /// This is the only field given a starting value. The all-branches background begins as
        /// "#ff791e", while NBranchBackground starts as null.
        /// </summary>
        private string allBranchBackground = "#ff791e";
        private string pinClickDetailFrameColor;
        private string branchName;
        private string address;
        private string phone;
        private string nearestBranchName;
        private string nearestBranchContact;
        private string nearestBranchAddress;
        private string firstNeareby;
        private string secondNearby;
        /// <summary>
        /// Each of the three frame backgrounds has its own property, so setting one raises a change
        /// for that frame only.
        /// </summary>
        private string nearestFirstFrameBackground;
        private string nearestSecondFrameBackground;
        private string nearestThrdFrameBackground;
        public string PinClickDetailVisible
        {
            get { return pinClickDetailVisible; }
            // Every setter compares strings by value with !=. Assigning "True" twice therefore
            // raises PropertyChanged once, while "true" and "True" count as different values.
            set { if (pinClickDetailVisible != value) { pinClickDetailVisible = value; OnPropertyChanged(); } }
        }
        public string NearestBranchDetailVisible
        {
            get { return nearestBranchDetailVisible; }
            set { if (nearestBranchDetailVisible != value) { nearestBranchDetailVisible = value; OnPropertyChanged(); } }
        }
        public string BtnGoThereVisible
        {
            get { return btnGoThereVisible; }
            set { if (btnGoThereVisible != value) { btnGoThereVisible = value; OnPropertyChanged(); } }
        }
        public string NBranchBackground
        {
            get { return nBranchBackground; }
            set { if (nBranchBackground != value) { nBranchBackground = value; OnPropertyChanged(); } }
        }
        public string AllBranchBackground
        {
            get { return allBranchBackground; }
            set { if (allBranchBackground != value) { allBranchBackground = value; OnPropertyChanged(); } }
        }
        public string PinClickDetailFrameColor
        {
            get { return pinClickDetailFrameColor; }
            set { if (pinClickDetailFrameColor != value) { pinClickDetailFrameColor = value; OnPropertyChanged(); } }
        }
        public string BranchName
        {
            get { return branchName; }
            set { if (branchName != value) { branchName = value; OnPropertyChanged(); } }
        }
        public string Address
        {
            get { return address; }
            set { if (address != value) { address = value; OnPropertyChanged(); } }
        }
        public string Phone
        {
            get { return phone; }
            set { if (phone != value) { phone = value; OnPropertyChanged(); } }
        }
        public string NearestBranchName
        {
            get { return nearestBranchName; }
            set { if (nearestBranchName != value) { nearestBranchName = value; OnPropertyChanged(); } }
        }
        public string NearestBranchContact
        {
            get { return nearestBranchContact; }
            set { if (nearestBranchContact != value) { nearestBranchContact = value; OnPropertyChanged(); } }
        }
        public string NearestBranchAddress
        {
            get { return nearestBranchAddress; }
            set { if (nearestBranchAddress != value) { nearestBranchAddress = value; OnPropertyChanged(); } }
        }
        public string FirstNeareby
        {
            get { return firstNeareby; }
            set { if (firstNeareby != value) { firstNeareby = value; OnPropertyChanged(); } }
        }
        public string SecondNearby
        {
            get { return secondNearby; }
            set { if (secondNearby != value) { secondNearby = value; OnPropertyChanged(); } }
        }
        public string NearestFirstFrameBackground
        {
            get { return nearestFirstFrameBackground; }
            set { if (nearestFirstFrameBackground != value) { nearestFirstFrameBackground = value; OnPropertyChanged(); } }
        }
        public string NearestSecondFrameBackground
        {
            get { return nearestSecondFrameBackground; }
            set { if (nearestSecondFrameBackground != value) { nearestSecondFrameBackground = value; OnPropertyChanged(); } }
        }
        public string NearestThrdFrameBackground
        {
            get { return nearestThrdFrameBackground; }
            set { if (nearestThrdFrameBackground != value) { nearestThrdFrameBackground = value; OnPropertyChanged(); } }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
