/*
 * Popup bound to BindingClass.riaVM, which is read again on each appearance. The close button and
 * the plain tap close every open popup, and the third handler also replaces the app's root page.
 */
using QuanoVio.Utilities;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RiaReceive
    {
        public RiaReceive()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindingContext = BindingClass.riaVM;
        }

        async void OnClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAllAsync();
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAllAsync();
        }

        /// <summary>
        /// "Click Here": closes the popups and opens the branch locator in a fresh MainPage.
        /// </summary>
        async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // Any exception is ignored; if the page swap fails after the popups have closed, the
            // old page stays.
            try
            {
                // Awaited first, so the popup stack is empty before the root page changes.
                await PopupNavigation.Instance.PopAllAsync();
                // A new MainPage replaces the old one along with its navigation history, leaving
                // the branch locator as the detail's only page.
                Application.Current.MainPage = new MainPage
                {
                    Detail = new NavigationPage(new BranchLocator())
                    {
                        Title = "Branch Locator",
                        BarBackgroundColor = Color.FromHex("#ff054ca1"),
                        BackgroundColor = Color.White,
                        BarTextColor = Color.FromHex("#ffffff"),
                    }
                };
            }
            catch (Exception)
            {
            }
        }
    }
}
