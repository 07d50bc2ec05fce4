/*
 * Maps a bool binding value to one of two configurable values of type T, and maps back by checking
 * equality with TrueValue; BoolToStringConverter fixes T to String.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Thunderbolt.GUI.Converter
{
    public class BoolToValueConverter<T> : IValueConverter
    {
        public T FalseValue { get; set; }
        public T TrueValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null source counts as false, so an unset binding shows FalseValue.
            if (null == value)
                return FalseValue;

            return (bool)value ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns true only when the value equals TrueValue, so FalseValue, null or any other
            // value becomes false.
            return value != null && value.Equals(TrueValue);
        }
    }

    public class BoolToStringConverter : BoolToValueConverter<String>
    {
    }
}
