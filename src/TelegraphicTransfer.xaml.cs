/*
 * Popup bound to BindingClass.TelegraphicTransferVM. Its close button and its tap gesture both
 * close every open popup, not only this one.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TelegraphicTransfer : PopupPage
    {
      
        public TelegraphicTransfer()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Read on each appearance, so the popup binds to whatever instance the shared property
            // holds when it opens.
            this.BindingContext = Utilities.BindingClass.TelegraphicTransferVM;
        }
        async void OnClose(object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PopAllAsync();
        }


        async void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PopAllAsync();
        }
    }
}
