using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace DorroLix.Services.Converter
{
    /// <summary>A menu entry that can open something is black, one that can't is grey.</summary>
    public class BoolToColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is bool enabled && enabled ? Color.Black : Color.Gray;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is Color color && color == Color.Black;
    }

    /// <summary>Base64 text of an image, as the API hands it, to an image source; empty text gives none.</summary>
    public class Base64ToImage : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string base64) || base64.Length == 0)
                return null;
            var bytes = System.Convert.FromBase64String(base64);
            return ImageSource.FromStream(() => new MemoryStream(bytes));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
