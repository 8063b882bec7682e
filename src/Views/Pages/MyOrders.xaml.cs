using QuanoVio.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyOrders : ContentPage
    {
        public MyOrders()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the stored orders; pulling the list asks the server again.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            BindingContext = BindingClass.MyOrdesVM;
            await MethodUtil.GetUserOrders(false);
        }
    }
}
