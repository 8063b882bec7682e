/*
 * Keeps one shared instance of each screen's view model and data list in static members, created
 * by the field initializers when the class is first used, so every page and helper that reads a
 * member works on the same object. Some members are internal properties over private static
 * fields; the rest are public static fields assigned directly. Neither kind raises a change
 * notification, so a binding that captured an instance keeps it if the member is later replaced.
 * Nothing is loaded here: other code fills these objects and lists.
 */
using System.Collections.Generic;
using QuanoVio.PopupModal;
using QuanoVio.UserModModals;
using QuanoVio.ViewModal;

namespace QuanoVio.Utilities
{
    /// <summary>
    /// Static, so there is one copy of each member for the whole process, and values persist until
    /// code assigns new ones.
    /// </summary>
    public static class BindingClass
    {
        /// <summary>
        /// Each property only reads or writes its private field below. Setting one swaps the object
        /// for later readers but does not change what earlier readers already hold.
        /// </summary>
        internal static List<ForexModal> LstForexModal { get => lstForexModal; set => lstForexModal = value; }
        internal static List<PopupModalVM> PopupModalVMs { get => popupModalVMs; set => popupModalVMs = value; }
        internal static ForexRatesScreenVM ForexRatesScreenVM { get => forexRatesScreenVM; set => forexRatesScreenVM = value; }
        internal static List<PopupModalVM> PopupModalVMCurrencyConvertere { get => popupModalVMCurrencyConvertere; set => popupModalVMCurrencyConvertere = value; }
        internal static List<BranchLocatorVM> MinDistBranches { get => minDistBranches; set => minDistBranches = value; }
        internal static List<BranchLocatorVM> BranchLocatorVMs { get => branchLocatorVMs; set => branchLocatorVMs = value; }
        internal static ContactUsVMPage ContactUsVMPage { get => contactUsVMs; set => contactUsVMs = value; }
        internal static NewsAndPromotionsVMPage NewsAndPromotionsVMPage { get => newsAndPromotionsVMs; set => newsAndPromotionsVMs = value; }
        internal static NewsAndPromotionsVM NewsAndPromotionsVM { get => newsAndPromotionsVM; set => newsAndPromotionsVM = value; }
        internal static NewsList NewsList { get => newsList; set => newsList = value; }
        /// <summary>
        /// NewsImageVM is declared without an access modifier, so it is internal. This property
        /// must stay internal, because a public member of an internal type would not compile.
        /// </summary>
        internal static ViewModal.NewsImageVM NewsImageVM { get => newsImageVM; set => newsImageVM = value; }

        /// <summary>
        /// These start as empty lists or fresh objects, so reads through the properties return a
        /// non-null value unless code assigns null.
        /// </summary>
        static List<ForexModal> lstForexModal = new List<ForexModal>();
        static List<PopupModalVM> popupModalVMs = new List<PopupModalVM>();
        static ForexRatesScreenVM forexRatesScreenVM = new ForexRatesScreenVM();
        static List<PopupModalVM> popupModalVMCurrencyConvertere = new List<PopupModalVM>();
        static List<BranchLocatorVM> branchLocatorVMs = new List<BranchLocatorVM>();
        static List<BranchLocatorVM> minDistBranches = new List<BranchLocatorVM>();
        static ContactUsVMPage contactUsVMs = new ContactUsVMPage();
        static NewsAndPromotionsVMPage newsAndPromotionsVMs = new NewsAndPromotionsVMPage();
        static NewsAndPromotionsVM newsAndPromotionsVM = new NewsAndPromotionsVM();
        static NewsList newsList = new NewsList();
        static ViewModal.NewsImageVM newsImageVM = new ViewModal.NewsImageVM();
        /// <summary>
        /// The public fields below skip the property layer and can be reassigned directly by any
        /// caller.
        /// </summary>
        public static QuanoVio.ViewModal.BranchLocatorPageVM BranchLocatorPageVM = new ViewModal.BranchLocatorPageVM();
        public static CurrenciesModel currenciesModel = new CurrenciesModel();
        public static WesternUnionVM westernUnionVM = new WesternUnionVM();
        public static MoneyGramVM moneyGramVM = new MoneyGramVM();
        public static MoneyGramOutwardVM MoneyGramOutwardVM = new MoneyGramOutwardVM();
        public static RiaVM riaVM = new RiaVM();
        public static List<ClientVM> clientVMs = new List<ClientVM>();
        public static List<ChargesVM> chargesVMs = new List<ChargesVM>();
        public static List<DDTTRatesVM> ddttratesVm = new List<DDTTRatesVM>();
        public static BranchlessBankingVM BranchlessBankingVM = new BranchlessBankingVM();
        public static ReceiveRemittanceVM ReceiveRemittanceVM = new ViewModal.ReceiveRemittanceVM();
        public static SendRemittancVM SendRemittancVM = new ViewModal.SendRemittancVM();
        public static TelegraphicTransferVM TelegraphicTransferVM = new ViewModal.TelegraphicTransferVM();
        public static DemandDraftVM DemandDraftVM = new ViewModal.DemandDraftVM();
        public static BranchesPopupVM BranchesPopupVM = new BranchesPopupVM();
        public static CreateProfileVM CreateProfileVM = new UserModModals.CreateProfileVM();
        public static MyProfileVM MyProfileVM = new MyProfileVM();
        public static EditProfileVM EditProfileVM = new EditProfileVM();
        public static CreateOrderVM CreateOrderVM = new CreateOrderVM();
        public static MyOrdesVM MyOrdesVM = new MyOrdesVM();
        public static PreferredBranchPopupVM PreferredBranchPopupVM = new PreferredBranchPopupVM();
    }
}
