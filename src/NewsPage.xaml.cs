using System;
using QuanoVio.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsPage : ContentPage
    {
        public NewsPage()
        {
            InitializeComponent();
            BindingContext = BindingClass.NewsAndPromotionsVM;
        }

        /// <summary>
        /// Deletes the shown item, so it stays hidden after a refresh, and goes back to the list.
        /// </summary>
        async void Delete_Clicked(object sender, EventArgs e)
        {
            var news = BindingClass.NewsAndPromotionsVM;
            MethodUtil.DeleteLocalNews(news.Header, news.Description);
            await Navigation.PopAsync();
        }
    }
}
