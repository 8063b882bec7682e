/*
 * Page that loads its XAML and, each time it appears, binds to a view model held by BindingClass.
 */
using QuanoVio.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BranchlessBanking : ContentPage
    {
        public BranchlessBanking()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Assigned on every appearance, so the page picks up whatever BranchlessBankingVM
            // currently holds.
            BindingContext = BindingClass.BranchlessBankingVM;
        }
    }
}
