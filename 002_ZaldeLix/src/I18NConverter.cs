/*
 * Turns translation keys into display text for WPF bindings, using the Translations table for the
 * view model's current language. The lookup falls back to "en" and then to a "No translation
 * found" message. Multi-value bindings pass the key first and the view model second.
 * WindowTitleConverter reuses that entry point to build a title, and
 * ComboboxLanguageTitleConverter shows one language's "language_name".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ZaldeLix.Pages;

namespace ZaldeLix
{
    public class I18NConverter : IMultiValueConverter
    {
        /// <summary>
        /// Lookup order is the current language, then "en", then a placeholder message;
        /// foundTranslation is true only when one of the two tables had the key. Example: for
        /// CurrentLanguage "fr", which has no table, "en" is used and "setup_title" gives "Setup";
        /// for "de" it gives "Installationsprogramm".
        /// </summary>
        protected virtual string Convert(string i18NKey, ZaldeLixViewModel vm, out bool foundTranslation)
        {
            if (string.IsNullOrWhiteSpace(i18NKey))
            {
                foundTranslation = false;
                return i18NKey;
            }
            string currentLanguageTranslation;
            // An unknown language code is swapped for "en" before indexing, so the indexer below
            // does not throw for languages without a table.
            string currentLanguage = Translations.I18Ns.ContainsKey(vm.CurrentLanguage) ? vm.CurrentLanguage : "en";
            if (Translations.I18Ns[currentLanguage].TryGetValue(i18NKey, out currentLanguageTranslation))
            {
                foundTranslation = true;
                return currentLanguageTranslation;
            }
            string defaultLanguageTranslation;
            if (Translations.I18Ns["en"].TryGetValue(i18NKey, out defaultLanguageTranslation))
            {
                foundTranslation = true;
                return defaultLanguageTranslation;
            }
            foundTranslation = false;
            return "No translation found for key " + i18NKey;
        }
        public virtual string Convert(string i18NKey, ZaldeLixViewModel vm)
        {
            return Convert(i18NKey, vm, out _);
        }

        /// <summary>
        /// Expects values[0] to be the key and values[1] the ZaldeLixViewModel. An empty array or a
        /// non-string first value, including null, ends in UnsetValue.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 0)
                return DependencyProperty.UnsetValue;
            switch (values[0])
            {
                case string i18NKey:
                    if (string.IsNullOrWhiteSpace(i18NKey))
                        return i18NKey;
                    if (
                        values.Length > 1 &&
                        values[1] is ZaldeLixViewModel vm
                    )
                        return Convert(i18NKey, vm);
                    // Reached only when the view model is missing or of the wrong type; the
                    // message gives the count or the type so the faulty binding can be found.
                    if (values.Length < 2)
                        return "Invalid number of converter parameters (" + values.Length + ")";
                    if (!(values[1] is ZaldeLixViewModel))
                        return values[1] == null ? "values[1] was null!" : "Invalid type of converter parameter 1: " + values[1].GetType();
                    break;
            }
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back a translated value");
        }
    }
    public class WindowTitleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Needs four values: a leading string, the I18NConverter, the view model and a title
            // string. Fewer than four, or any value of another type, gives UnsetValue.
            if (values.Length <= 3)
                return DependencyProperty.UnsetValue;
            switch (values[0])
            {
                case string _:
                    switch (values[1])
                    {
                        case I18NConverter translator:
                            switch (values[2])
                            {
                                case ZaldeLixViewModel vm:
                                    // Builds "{values[0]} {title} {translated setup_title}"; for
                                    // example "App", a view model in "de" and "2.0" give "App 2.0
                                    // Installationsprogramm". Going through the multi-value
                                    // Convert applies the same fallback rules.
                                    if (values[3] is string title)
                                        return $"{values[0]} {title} {translator.Convert(new object[2]
                                        {
                                            "setup_title",
                                            vm,
                                        }, targetType, parameter, culture)}";
                                    break;
                            }
                            break;
                    }
                    break;
            }
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back a window title");
        }
    }
    public class ComboboxLanguageTitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case KeyValuePair<string, Dictionary<string, string>> casted:
                    {
                        // The indexer throws KeyNotFoundException if a language table lacks
                        // "language_name"; each table shown here has that key.
                        return casted.Value["language_name"];
                    }
                default:
                    return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
