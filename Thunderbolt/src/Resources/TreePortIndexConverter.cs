/*
 * Turns a Port into a one-way binding label that names its controller and its port. Anything that
 * is not a Port becomes an empty string, and converting back always throws.
 */
using System;
using System.Globalization;
using Thunderbolt.Model;
using System.Windows.Data;

namespace Thunderbolt.Resources
{
    internal class TreePortIndexConverter : IValueConverter
    {
        /// <summary>
        /// Converts the port object into a string  Controller#_Port#
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var port = value as Port;
            if (port == null)
            {
                return "";
            }
            // Both numbers are display values: a controller with DisplayID 1 and a port with
            // DisplayPortNumber 2 give Controller1_Port2.
            return String.Format("Controller{0}_Port{1}", port.Controller.DisplayID, port.DisplayPortNumber);
        }

        /// <summary>
        /// Unsupported
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
