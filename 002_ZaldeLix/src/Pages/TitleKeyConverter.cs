/*
 * Picks the localized title for a wizard page from the launch action, a modal flag and an
 * in-progress flag, and translates it through the view model. With the modal flag set, the page
 * shows the plain install or uninstall title, and no title while work runs. Otherwise the page
 * shows the "installing" or "uninstalling" title during progress and the finished title
 * afterwards. Conversion works in one direction only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using WixToolset.BootstrapperApplicationApi;

namespace ZaldeLix.Pages
{
    public class TitleKeyConverter : IMultiValueConverter
    {
        private readonly I18NConverter _translator = new I18NConverter();
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Needs four bound values in a fixed order: launch action, modal flag, in-progress
            // flag and view model. Too few values or any of the wrong type yields UnsetValue, so
            // the binding falls back to its own fallback.
            if (values is null || values.Length < 4) return DependencyProperty.UnsetValue;

            if (values[0] is not LaunchAction action ||
                values[1] is not bool isModal ||
                values[2] is not bool isInProgress ||
                values[3] is not ZaldeLixViewModel vm)
                return DependencyProperty.UnsetValue;

            if (!isModal)
            {
                if (isInProgress)
                {
                    switch (action)
                    {
                        case LaunchAction.Uninstall:
                            return _translator.Convert("page_uninstall_uninstalling_title", vm);

                        case LaunchAction.Install:
                            return _translator.Convert("page_startinstallation_installing_title", vm);

                        // Actions other than Install and Uninstall build a key from the action
                        // name, so Repair gives "Invalid State Repair", which is translated like
                        // any other key.
                        default:
                            return _translator.Convert($"Invalid State {action}", vm);
                    }
                }
                else
                {
                    switch (action)
                    {
                        case LaunchAction.Uninstall:
                            return _translator.Convert("page_uninstall_uninstalled_title", vm);

                        case LaunchAction.Install:
                            return _translator.Convert("page_startinstallation_installed_title", vm);

                        default:
                            return _translator.Convert($"Invalid State {action}", vm);
                    }
                }
            }
            else
            {
                // A modal page gets no title while work is in progress.
                if (isInProgress) return DependencyProperty.UnsetValue;

                switch (action)
                {
                    case LaunchAction.Uninstall:
                        return _translator.Convert("page_uninstall_title", vm);
                    
                    case LaunchAction.Install:
                        return _translator.Convert("page_startinstallation_title", vm);

                    default:
                        return _translator.Convert($"Invalid State {action}", vm);
                }
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
