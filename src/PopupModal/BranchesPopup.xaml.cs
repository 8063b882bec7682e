/*
 * Popup listing the branches. Picking one records it in StaticVariables.SelectedBranchItem and
 * closes only this popup, while the close button closes it without recording a choice.
 */
using QuanoVio.Utilities;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio.PopupModal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BranchesPopup
    {
        public BranchesPopup()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Copied on every appearance, so branches loaded since the popup was last opened are
            // listed.
            BindingClass.BranchesPopupVM.BranchLocatorVMs = BindingClass.BranchLocatorVMs;
            BindingContext = BindingClass.BranchesPopupVM;
        }

        async void OnClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// The picked branch is handed to the branch locator, whose timer centres the map on it.
        /// </summary>
        async void OnItemSelected(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                // The as cast yields null for any other item type, and that null then becomes the
                // recorded selection.
                StaticVariables.SelectedBranchItem = e.Item as BranchLocatorVM;
                await PopupNavigation.Instance.PopAsync();
            }
        }
    }
}
