/*
 * Shows a list of branches taken from shared static view models in BindingClass. Tapping a branch
 * writes its name into CreateOrderVM.SelectedBranch and closes the popup, so other code reads the
 * choice from that shared state.
 */
using QuanoVio.Utilities;
using static QuanoVio.Utilities.BindingClass;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio.UserModViews.PopupModals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreferredBranchPopup
    {
        public PreferredBranchPopup()
        {
            this.InitializeComponent();
           
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            MethodUtil.AddDistanceInName();
            // This runs on each appearance, so the popup rebinds to whatever BranchLocatorVMs
            // holds at that moment.
            PreferredBranchPopupVM.BranchLocatorVMs = BranchLocatorVMs;
            this.BindingContext = PreferredBranchPopupVM;
           
        }

        async void OnClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        async void OnItemSelected(object sender, ItemTappedEventArgs e)
        {
            // A tap with no item does nothing and leaves the popup open.
            if (e.Item != null)
            {
                var detail = e.Item as BranchLocatorVM;
                CreateOrderVM.SelectedBranch = detail.BranchName;
                
                await PopupNavigation.Instance.PopAsync();
            }
        }
    }
}
