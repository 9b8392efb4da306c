/*
 * Maps true to Visible and false, or any value that is not a boolean, to Hidden, so a hidden
 * element still keeps its layout space, unlike Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NorviniaPortal.Views.Converters
{
    public class BooleanToVisibilityVisibleHiddenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not bool val)
            {
                return Visibility.Hidden;
            }
            return val ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Hidden, Collapsed and any non-Visibility value all convert back to false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility visibility && visibility == Visibility.Visible;
        }
    }
}
