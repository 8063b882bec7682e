/*
 * View models for the profile and order screens. Every property follows one pattern: the setter
 * stores the value and raises PropertyChanged with the property's name only when the new value
 * differs. This lets bound controls refresh, while repeated assignments of the same value stay
 * silent. The two list view models add a RefreshCommand that reloads data through MethodUtil and
 * then clears IsRefreshing. The branch view model copies its list from the shared
 * BindingClass.BranchLocatorVMs.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using QuanoVio.Utilities;
using Xamarin.Forms;

namespace QuanoVio.UserModModals
{
    /// <summary>
    /// What the Create Profile page fills in: names, phone, CNIC and the two CNIC pictures.
    /// </summary>
    public class CreateProfileVM : INotifyPropertyChanged
    {
        /// <summary>
        /// The text fields start empty rather than null, so the form opens blank; the two pictures
        /// start null until they are set.
        /// </summary>
        private string firstName = "";
        private string lastName = "";
        private string phone = "";
        private string cnic = "";
        private byte[] fImage;
        private byte[] bImage;
        public string FirstName
        {
            get { return firstName; }
            set { if (firstName != value) { firstName = value; OnPropertyChanged(); } }
        }
        public string LastName
        {
            get { return lastName; }
            set { if (lastName != value) { lastName = value; OnPropertyChanged(); } }
        }
        public string Phone
        {
            get { return phone; }
            set { if (phone != value) { phone = value; OnPropertyChanged(); } }
        }
        public string CNIC
        {
            get { return cnic; }
            set { if (cnic != value) { cnic = value; OnPropertyChanged(); } }
        }
        /// <summary>
        /// The byte[] comparison is by reference. Assigning a new array with the same bytes still
        /// raises a change, while editing the held array in place raises none.
        /// </summary>
        public byte[] FImage
        {
            get { return fImage; }
            set { if (fImage != value) { fImage = value; OnPropertyChanged(); } }
        }
        public byte[] BImage
        {
            get { return bImage; }
            set { if (bImage != value) { bImage = value; OnPropertyChanged(); } }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter announces itself
        /// without passing a string.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The stored user as My Profile shows it.
    /// </summary>
    public class MyProfileVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Unlike CreateProfileVM, these fields start null, and there is one Name instead of
        /// separate first and last names.
        /// </summary>
        private string name;
        private string phone;
        private string cnic;
        private byte[] fImage;
        private byte[] bImage;
        private byte[] pImage;
        public string Name
        {
            get { return name; }
            set { if (name != value) { name = value; OnPropertyChanged(); } }
        }
        public string Phone
        {
            get { return phone; }
            set { if (phone != value) { phone = value; OnPropertyChanged(); } }
        }
        public string CNIC
        {
            get { return cnic; }
            set { if (cnic != value) { cnic = value; OnPropertyChanged(); } }
        }
        public byte[] FImage
        {
            get { return fImage; }
            set { if (fImage != value) { fImage = value; OnPropertyChanged(); } }
        }
        public byte[] BImage
        {
            get { return bImage; }
            set { if (bImage != value) { bImage = value; OnPropertyChanged(); } }
        }
        /// <summary>
        /// PImage is a third picture that CreateProfileVM lacks; it starts null like the others.
        /// </summary>
        public byte[] PImage
        {
            get { return pImage; }
            set { if (pImage != value) { pImage = value; OnPropertyChanged(); } }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The stored user as Edit Profile changes it; FImageChanged and BImageChanged mark new CNIC pictures.
    /// </summary>
    public class EditProfileVM : INotifyPropertyChanged
    {
        /// <summary>
        /// UID is an int, so an unset profile reads 0 rather than null.
        /// </summary>
        private int uid;
        private string firstName;
        private string lastName;
        private string phone;
        private string cnic;
        private byte[] fImage;
        private byte[] bImage;
        private byte[] pImage;
        /// <summary>
        /// Both flags start false and are kept apart from the pictures: assigning FImage or BImage
        /// leaves them unchanged, so code that replaces a picture must also set its flag.
        /// </summary>
        private bool fImageChanged;
        private bool bImageChanged;
        public int UID
        {
            get { return uid; }
            set { if (uid != value) { uid = value; OnPropertyChanged(); } }
        }
        public string FirstName
        {
            get { return firstName; }
            set { if (firstName != value) { firstName = value; OnPropertyChanged(); } }
        }
        public string LastName
        {
            get { return lastName; }
            set { if (lastName != value) { lastName = value; OnPropertyChanged(); } }
        }
        public string Phone
        {
            get { return phone; }
            set { if (phone != value) { phone = value; OnPropertyChanged(); } }
        }
        public string CNIC
        {
            get { return cnic; }
            set { if (cnic != value) { cnic = value; OnPropertyChanged(); } }
        }
        public byte[] FImage
        {
            get { return fImage; }
            // FImage and BImage compare by reference, as in CreateProfileVM.
            set { if (fImage != value) { fImage = value; OnPropertyChanged(); } }
        }
        public byte[] BImage
        {
            get { return bImage; }
            set { if (bImage != value) { bImage = value; OnPropertyChanged(); } }
        }
        public byte[] PImage
        {
            get { return pImage; }
            set { if (pImage != value) { pImage = value; OnPropertyChanged(); } }
        }
        public bool FImageChanged
        {
            get { return fImageChanged; }
            set { if (fImageChanged != value) { fImageChanged = value; OnPropertyChanged(); } }
        }
        public bool BImageChanged
        {
            get { return bImageChanged; }
            set { if (bImageChanged != value) { bImageChanged = value; OnPropertyChanged(); } }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The order being placed. Amount is typed; AmountYouWillGet is what MethodUtil computes from it, or
    /// its prompt while there is no amount.
    /// </summary>
    public class CreateOrderVM : INotifyPropertyChanged
    {
        /// <summary>
        /// The defaults are the screen's starting state: FC Selling with USD, charges type
        /// Educational, and ChargesTypePickerVisible false.
        /// </summary>
        private string selectedProduct = "FC Selling";
        private string selectedProductDesc = "Select Currency";
        private string titleCurrency = "USD";
        /// <summary>
        /// The default image name pairs with the default code: USD and USD.png.
        /// </summary>
        private string imgCurrency = "USD.png";
        private bool chargesTypePickerVisible;
        private string selectedChargesDesc = "Charges Type";
        private string selectedChargesType = "Educational";
        /// <summary>
        /// Amount is kept as typed text, starting empty; nothing in this class parses it.
        /// </summary>
        private string amount = "";
        /// <summary>
        /// selectedProductDesc, selectedChargesDesc, amountYouWillGet and selectedBranch start as
        /// prompt text, not empty. Until the user chooses, each property's value is that prompt, so
        /// a check for "no choice" has to compare against the prompt.
        /// </summary>
        private string amountYouWillGet = "Amount you will get";
        private string selectedBranch = "Your Preferred Branch *";
        private string comments = "";
        /// <summary>
        /// Both charge amounts are text starting at "0", not numbers.
        /// </summary>
        private string chargesAmountE = "0";
        private string chargesAmountP = "0";
        public string SelectedProduct
        {
            get { return selectedProduct; }
            set { if (selectedProduct != value) { selectedProduct = value; OnPropertyChanged(); } }
        }
        public string SelectedProductDesc
        {
            get { return selectedProductDesc; }
            set { if (selectedProductDesc != value) { selectedProductDesc = value; OnPropertyChanged(); } }
        }
        public string TitleCurrency
        {
            get { return titleCurrency; }
            set { if (titleCurrency != value) { titleCurrency = value; OnPropertyChanged(); } }
        }
        public string ImgCurrency
        {
            get { return imgCurrency; }
            set { if (imgCurrency != value) { imgCurrency = value; OnPropertyChanged(); } }
        }
        public bool ChargesTypePickerVisible
        {
            get { return chargesTypePickerVisible; }
            set { if (chargesTypePickerVisible != value) { chargesTypePickerVisible = value; OnPropertyChanged(); } }
        }
        public string SelectedChargesDesc
        {
            get { return selectedChargesDesc; }
            set { if (selectedChargesDesc != value) { selectedChargesDesc = value; OnPropertyChanged(); } }
        }
        public string SelectedChargesType
        {
            get { return selectedChargesType; }
            set { if (selectedChargesType != value) { selectedChargesType = value; OnPropertyChanged(); } }
        }
        /// <summary>
        /// Setting Amount raises only its own change; AmountYouWillGet changes only when it is
        /// assigned separately.
        /// </summary>
        public string Amount
        {
            get { return amount; }
            set { if (amount != value) { amount = value; OnPropertyChanged(); } }
        }
        public string AmountYouWillGet
        {
            get { return amountYouWillGet; }
            set { if (amountYouWillGet != value) { amountYouWillGet = value; OnPropertyChanged(); } }
        }
        public string SelectedBranch
        {
            get { return selectedBranch; }
            set { if (selectedBranch != value) { selectedBranch = value; OnPropertyChanged(); } }
        }
        public string Comments
        {
            get { return comments; }
            set { if (comments != value) { comments = value; OnPropertyChanged(); } }
        }
        public string ChargesAmountE
        {
            get { return chargesAmountE; }
            set { if (chargesAmountE != value) { chargesAmountE = value; OnPropertyChanged(); } }
        }
        public string ChargesAmountP
        {
            get { return chargesAmountP; }
            set { if (chargesAmountP != value) { chargesAmountP = value; OnPropertyChanged(); } }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The user's orders; pulling the list asks the server again, then stops the spinner.
    /// </summary>
    public class MyOrdesVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty list, so a bound list shows nothing before the first load.
        /// </summary>
        private List<MyOrderListView> orderUserVMs = new List<MyOrderListView>();
        private bool isRefreshing;
        public List<MyOrderListView> OrderUserVMs
        {
            get { return orderUserVMs; }
            set { if (orderUserVMs != value) { orderUserVMs = value; OnPropertyChanged(); } }
        }
        /// <summary>
        /// Raises only when the value flips, so repeated false assignments are silent.
        /// </summary>
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set { if (isRefreshing != value) { isRefreshing = value; OnPropertyChanged(); } }
        }
        /// <summary>
        /// The expression body creates a new Command on every read of RefreshCommand, so two reads
        /// return different objects.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () =>
        {
            // The refresh is awaited before IsRefreshing is cleared, so the spinner stays until
            // the orders call returns.
            await MethodUtil.GetUserOrders(true);
            IsRefreshing = false;
        });
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The branches to choose from; pulling the list loads them again, then stops the spinner.
    /// </summary>
    public class PreferredBranchPopupVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts empty; within this class, RefreshCommand is the only code that assigns it.
        /// </summary>
        private List<BranchLocatorVM> branchLocatorVMs = new List<BranchLocatorVM>();
        private bool isRefreshing;
        public List<BranchLocatorVM> BranchLocatorVMs
        {
            get { return branchLocatorVMs; }
            set { if (branchLocatorVMs != value) { branchLocatorVMs = value; OnPropertyChanged(); } }
        }
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set { if (isRefreshing != value) { isRefreshing = value; OnPropertyChanged(); } }
        }
        /// <summary>
        /// As with the orders command, a new Command is created on each read.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () =>
        {
            // The load is awaited, so AddDistanceInName and the read of the shared list both run
            // after it completes.
            await MethodUtil.GetLocations();
            MethodUtil.AddDistanceInName();
            // The setter raises a change only if BindingClass now holds a different list object
            // from the one this view model has; the same object refilled raises nothing.
            BranchLocatorVMs = BindingClass.BranchLocatorVMs;
            // Cleared last, after the list is in place.
            IsRefreshing = false;
        });
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// One currency of the order's currency list.
    /// </summary>
    public class ProductCurrenciesPopupVM
    {
        /// <summary>
        /// No change notification here, so changing a field of an item already shown does not
        /// update its binding.
        /// </summary>
        public string CurrencyCode { get; set; }
        public string Img { get; set; }
    }
}
