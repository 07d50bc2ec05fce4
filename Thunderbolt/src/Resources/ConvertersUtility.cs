/*
 * Converters for WPF bindings. TabIndexConvertor turns a collection and a selected item into that
 * item's position. TreeDeviceIndexConverter turns a Device into a text key built from its port
 * number and chain position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Thunderbolt.Model;

namespace Thunderbolt.Resources
{
    public class TabIndexConvertor : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // The first bound value is copied to an array so Array.IndexOf can search it. For
                // items [A, B, C] with B selected, the result is 1, and an item not in the
                // collection gives -1.
                var devices = ((IEnumerable) values[0]).Cast<object>().ToArray();
                var selectedObject = values[1];
                var selectedIndex = Array.IndexOf(devices, selectedObject);
                return selectedIndex;
            }
            catch (Exception)
            {
                // A null collection, a first value that is not enumerable, or fewer than two bound
                // values all come back as index 0.
                return 0;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class TreeDeviceIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var device = value as Device;

            // A null or non-Device value gives an empty string. A P2P device on display port 2
            // gives "Port_2_Computer", and any other device at chain position 3 gives
            // "Port_2_Device_3".
            return device == null ? "" : device.IsP2P ? $"Port_{device.Port.DisplayPortNumber}_Computer" : $"Port_{device.Port.DisplayPortNumber}_Device_{device.PositionInChain}";
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
