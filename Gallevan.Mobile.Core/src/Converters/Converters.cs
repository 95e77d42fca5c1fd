using System;
using System.Globalization;
using Xamarin.Forms;

namespace Gallevan.Mobile.Core.Converters
{
    /// <summary>
    /// Scales a font or layout size from a 360-unit-wide phone to the device's screen.
    /// </summary>
    public class ScreenSizeFontSizeConverter
    {
        private const double BaseScreenWidth = 360d;

        public static double Convert(double size)
        {
            var width = Device.Info.ScaledScreenSize.Width;
            return width > 0 ? size * width / BaseScreenWidth : size;
        }

        public static double Convert(NamedSize size, Type elementType)
        {
            return Convert(Device.GetNamedSize(size, elementType));
        }
    }

    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }

    /// <summary>
    /// Passes a picked item as text, and text back as the item.
    /// </summary>
    public class StringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value?.ToString();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value?.ToString() ?? string.Empty;
    }

    /// <summary>
    /// A selected card tile is green, any other white.
    /// </summary>
    public class BackgroundCardToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool selected && selected ? Color.FromHex("#5CB986") : Color.White;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
