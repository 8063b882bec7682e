using System;
using System.Collections;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace QuanoVio.Utilities
{
    /// <summary>
    /// False for null or an empty list, true otherwise.
    /// </summary>
    public class ObjectNullOrEmptyBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && !(value is ICollection list && list.Count == 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Picture bytes to an ImageSource; null stays null.
    /// </summary>
    public class ByteToImageFieldConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var bytes = value as byte[];
            return bytes == null ? null : ImageSource.FromStream(() => new MemoryStream(bytes));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// False for a null or empty image list, so an item without images hides its image row.
    /// </summary>
    public class ImageListNullCheckConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ICollection images && images.Count > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The converter's amount entries.
    /// </summary>
    public class myEntry : Entry
    {
    }
}
