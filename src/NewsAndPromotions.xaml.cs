/*
 * Shows news and promotions bound to a shared object in BindingClass; tapping a list entry stores
 * that entry back in BindingClass and opens NewsPage.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsAndPromotions : ContentPage
    {
        public NewsAndPromotions()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Rebinding on each appearance picks up whatever object BindingClass holds at that
            // moment, including after returning from NewsPage.
            this.BindingContext = QuanoVio.Utilities.BindingClass.NewsAndPromotionsVMPage;
        }
        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                NewsAndPromotionsVM newsAndPromotions = e.Item as NewsAndPromotionsVM;
                if (newsAndPromotions != null)
                {
                    // Set before the push, so the shared field already holds the tapped entry when
                    // NewsPage is constructed.
                    Utilities.BindingClass.NewsAndPromotionsVM = newsAndPromotions;
                    await Navigation.PushAsync(new NewsPage());
                    // Clears the highlighted row once navigation has been started.
                    listView.SelectedItem = null;
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
