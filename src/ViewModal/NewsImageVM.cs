/*
 * Holds an image as raw bytes plus a scale factor for a bound view, raising PropertyChanged when
 * either changes. The class is internal, so it is only reachable inside this assembly.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace QuanoVio.ViewModal
{
    class NewsImageVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts at 0 until code sets a scale.
        /// </summary>
        private double _Scale = 0;
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public double Scale
        {
            get { return _Scale; }
            set
            {
                if (_Scale != value)
                {
                    _Scale = value;
                    OnPropertyChanged(nameof(Scale));
                }
            }
        }
        private byte[] _Image;
        public byte[] ImageBytes
        {
            get { return _Image; }
            set
            {
                // Arrays compare by reference: a new array with identical bytes raises an event,
                // while changing bytes inside the current array raises none.
                if (_Image != value)
                {
                    _Image = value;
                    OnPropertyChanged(nameof(ImageBytes));
                }
            }
        }
    }
}
