/*
 * Holds two independent HTML sources for bound web views. Each has its own setter and event name,
 * so replacing one refreshes only the views bound to that property.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace QuanoVio.ViewModal
{
    public class SendRemittancVM: INotifyPropertyChanged
    {
        private HtmlWebViewSource _source;
        /// <summary>
        /// Backs HtmlSource1 and is kept separate from _source, so the two contents never overwrite
        /// each other.
        /// </summary>
        private HtmlWebViewSource _source1;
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
                // current instance bypass this setter.
                if (_source != value)
                {
                    this._source = value;
                    OnPropertyChanged(nameof(HtmlSource));
                }
            }
        }
        public HtmlWebViewSource HtmlSource1
        {
            get { return _source1; }
            set
            {
                if (_source1 != value)
                {
                    this._source1 = value;
                    // Raises the event under HtmlSource1, so views bound only to HtmlSource do not
                    // refresh.
                    OnPropertyChanged(nameof(HtmlSource1));
                }
            }
        }
    }
}
