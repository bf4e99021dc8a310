/*
 * Chooses the confirmation prompt key for install or uninstall from the launch action. It
 * translates the key with the bundle name substituted wherever the text is a format string.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using WixToolset.BootstrapperApplicationApi;

namespace ZaldeLix.Pages
{
    public class QueryConverter : IMultiValueConverter
    {
        private readonly I18NProductTitleFormattedConverter translator = new I18NProductTitleFormattedConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects the launch action first and the view model second; a missing or mistyped
            // value yields UnsetValue.
            if (values is null || values.Length < 2) return DependencyProperty.UnsetValue;

            if (values[0] is not LaunchAction action ||
                values[1] is not ZaldeLixViewModel vm)
                return DependencyProperty.UnsetValue;


            switch (action)
            {
                case LaunchAction.Uninstall:
                    return translator.Convert("page_uninstall_query", vm);

                case LaunchAction.Install:
                    return translator.Convert("page_startinstallation_query", vm);

                default:
                    // Any other action gives a key built from its name, so Repair produces
                    // "Invalid State Repair".
                    return translator.Convert($"Invalid State {action}", vm);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
