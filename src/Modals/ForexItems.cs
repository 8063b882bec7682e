using System.ComponentModel;
using System.Runtime.CompilerServices;
using SQLite;

namespace QuanoVio
{
    /// <summary>
    /// One row of the rates screen; stored rows are the currencies the user chose to show.
    /// </summary>
    public class ForexItem
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Title { get; set; }
        public string Name { get; set; }
        public string IconSource { get; set; }
        public string Rate { get; set; }
    }

    /// <summary>
    /// One row of the Add/Remove Currencies list; IsVisible ("true" or "false") shows its checkmark.
    /// </summary>
    public class ForexModal : INotifyPropertyChanged
    {
        private string isVisible;
        public string IconSource { get; set; }
        public string Title { get; set; }
        public string Name { get; set; }
        public string IsVisible
        {
            get { return isVisible; }
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    OnPropertyChanged();
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// One rate type of the Buying/Selling lists; IsVisible shows its checkmark.
    /// </summary>
    public class PopupModalVM : INotifyPropertyChanged
    {
        private bool isVisible;
        public string Name { get; set; }
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    OnPropertyChanged();
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
