/*
 * Holds the HTML content for a bound web view, notifying bindings when the source object is
 * replaced.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace QuanoVio.ViewModal
{
    public class TelegraphicTransferVM: INotifyPropertyChanged
    {
        private HtmlWebViewSource _source;
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public HtmlWebViewSource HtmlSource
        {
            get { return _source; }
            set
            {
                // The same instance assigned again raises no event. Edits to the Html of the
                // current instance bypass this setter and notify nothing.
                if (_source != value)
                {
                    this._source = value;
                    OnPropertyChanged(nameof(HtmlSource));
                }
            }
        }
    }
}
