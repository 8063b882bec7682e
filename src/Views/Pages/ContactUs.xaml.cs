/*
 * A page that takes the shared BindingClass.ContactUsVMPage as its binding context each time it
 * appears, so it shows whatever that model holds at that moment.
 */
using QuanoVio.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUs : ContentPage
    {
        public ContactUs()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindingContext = BindingClass.ContactUsVMPage;
        }
    }
}
