/*
 * Value converter that turns a ListViewItem into its zero-based position in its ListView, as a
 * string, for one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Thunderbolt.Resources
{
    public class IndexConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // The value must be a ListViewItem inside a ListView; for example, the third row
            // yields "2".
            var item = (ListViewItem)value;
            var listView = ItemsControl.ItemsControlFromItemContainer(item) as ListView;
            return (listView.ItemContainerGenerator.IndexFromContainer(item)).ToString();
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
