/*
 * Holds the display state of a two-sided currency view. Each side has a title, name, icon source,
 * currency and font size, and one shared CurrencyType applies to both sides. Every setter stores
 * the value and raises PropertyChanged only when it differs from the current one, so bound labels
 * refresh once per real change. A single instance is shared through BindingClass.currenciesModel.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace QuanoVio.ViewModal
{
  public class CurrenciesModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Fields ending in Left and Right mirror each other, one set per side of the view. All
        /// start as null or 0.
        /// </summary>
        private string titleLeft;
        private string nameLeft;
        private string iconSourceLeft;
        private string titleRight;
        private string nameRight;
        private string iconSourceRight;
        private string currencyType;
        private string currencyLeft;
        private string currencyRight;
        /// <summary>
        /// Font sizes start at 0 until code sets them.
        /// </summary>
        private double leftFont;
        private double rightFont;
        public string TitleLeft
        {
            set
            {
                // String != compares contents, so assigning an equal string from another instance
                // raises no event.
                if (titleLeft != value)
                {
                    titleLeft = value;
                    // The name is a literal, not nameof, so it must be changed by hand if the
                    // property is renamed; otherwise bindings to the new name never refresh.
                    OnPropertyChanged("TitleLeft");
                }
            }
            get { return titleLeft; }
        }
        public string NameLeft
        {
            set
            {
                if (nameLeft != value)
                {
                    nameLeft = value;
                    OnPropertyChanged("NameLeft");
                }
            }
            get { return nameLeft; }
        }
        public string IconSourceLeft
        {
            set
            {
                if (iconSourceLeft != value)
                {
                    iconSourceLeft = value;
                    OnPropertyChanged("IconSourceLeft");
                }
            }
            get { return iconSourceLeft; }
        }
        public string TitleRight
        {
            set
            {
                if (titleRight != value)
                {
                    titleRight = value;
                    OnPropertyChanged("TitleRight");
                }
            }
            get { return titleRight; }
        }
        public string NameRight
        {
            set
            {
                if (nameRight != value)
                {
                    nameRight = value;
                    OnPropertyChanged("NameRight");
                }
            }
            get { return nameRight; }
        }
        public string IconSourceRight
        {
            set
            {
                if (iconSourceRight != value)
                {
                    iconSourceRight = value;
                    OnPropertyChanged("IconSourceRight");
                }
            }
            get { return iconSourceRight; }
        }
        /// <summary>
        /// A single value not tied to either side.
        /// </summary>
        public string CurrencyType
        {
            set
            {
                if (currencyType != value)
                {
                    currencyType = value;
                    OnPropertyChanged("CurrencyType");
                }
            }
            get { return currencyType; }
        }
        public string CurrencyLeft
        {
            set
            {
                if (currencyLeft != value)
                {
                    currencyLeft = value;
                    OnPropertyChanged("CurrencyLeft");
                }
            }
            get { return currencyLeft; }
        }
        public string CurrencyRight
        {
            set
            {
                if (currencyRight != value)
                {
                    currencyRight = value;
                    OnPropertyChanged("CurrencyRight");
                }
            }
            get { return currencyRight; }
        }
        public double LeftFont
        {
            set
            {
                // Exact double comparison: if the value is 14 and 14 is set again, no event is
                // raised; setting 16 raises one. NaN never equals itself, so assigning NaN raises
                // an event every time.
                if (leftFont != value)
                {
                    leftFont = value;
                    OnPropertyChanged("LeftFont");
                }
            }
            get { return leftFont; }
        }
        public double RightFont
        {
            set
            {
                if (rightFont != value)
                {
                    rightFont = value;
                    OnPropertyChanged("RightFont");
                }
            }
            get { return rightFont; }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Protected virtual, so a subclass can react to changes; an override must call this base
        /// method, or the event stops reaching bindings.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
