// Stand-in for the Rg.Plugins.Popup package: the page type that popups derive from.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}
