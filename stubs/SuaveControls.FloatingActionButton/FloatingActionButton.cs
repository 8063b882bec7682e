// Stand-in for the SuaveControls.FloatingActionButton package: a Button with the colour its
// platform renderer would fill the round button with. The Image the XAML sets is Button's own
// (obsolete in Xamarin.Forms 5, still there).
using Xamarin.Forms;

namespace SuaveControls.Views
{
    public class FloatingActionButton : Button
    {
        public static readonly BindableProperty ButtonColorProperty =
            BindableProperty.Create(nameof(ButtonColor), typeof(Color), typeof(FloatingActionButton), Color.Default);

        public Color ButtonColor
        {
            get { return (Color)GetValue(ButtonColorProperty); }
            set { SetValue(ButtonColorProperty, value); }
        }
    }
}
