/*
 * Marks a page as running when it is the view model's current page.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZaldeLix.Controls
{
    public class ThumbnailCurrentlyRunningConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects the page first and the view model second; a missing or mistyped value yields
            // UnsetValue.
            if (values.Length == 0) return DependencyProperty.UnsetValue;
            if (values[0] is not BootstrapperPage page) return DependencyProperty.UnsetValue;
            if (values.Length <= 1) return DependencyProperty.UnsetValue;
            if (values[1] is not ZaldeLixViewModel viewModel) return DependencyProperty.UnsetValue;
            // True only for the page that is CurrentPage; every other page, finished or not, gives
            // false.
            return page == viewModel.CurrentPage;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
