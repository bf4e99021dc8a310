/*
 * Marks a page as finished when it comes before the current page in the view model's page list.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZaldeLix.Controls
{
    public class ThumbnailFinishedConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects the page first and the view model second; a missing or mistyped value yields
            // UnsetValue.
            if (values.Length == 0) return DependencyProperty.UnsetValue;
            if (values[0] is not BootstrapperPage page) return DependencyProperty.UnsetValue;
            if (values.Length <= 1) return DependencyProperty.UnsetValue;
            if (values[1] is not ZaldeLixViewModel viewModel) return DependencyProperty.UnsetValue;

            // Compares list positions: with pages [A, B, C] and C current, A gives 0 < 2, which is
            // true, and C gives 2 < 2, which is false.
            return viewModel.BootstrapperPages.IndexOf(page) < viewModel.BootstrapperPages.IndexOf(viewModel.CurrentPage);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
