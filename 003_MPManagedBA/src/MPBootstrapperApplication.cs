/*
 * A WiX managed bootstrapper application built on the ZaldeLix base: Main passes an instance to
 * ManagedBootstrapperApplication.Run, and the overrides supply the wizard page sequences, extra
 * translations and the main window. The install sequence depends on the engine variable MPUMode.
 * When it is missing or zero, the full sequence includes the start-menu and licensing pages.
 * Otherwise a shorter sequence is used. Every page list is numbered by position, and the licensing
 * options carry translation keys that MoreTranslations provides for "en" and "de".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using ZaldeLix;
using ZaldeLix.Pages;
using WixToolset.BootstrapperApplicationApi;

namespace MPManagedBA
{
    class MPBootstrapperApplication : ZaldeLixApplication
    {
        public static int Main(string[] args)
        {
            // Main returns 0 once Run returns normally; it does not report any result from Run as
            // the exit code.
            ManagedBootstrapperApplication.Run(new MPBootstrapperApplication());
            return 0;
        }

        public override ObservableCollection<BootstrapperPage> CreateInstallPages(ZaldeLixViewModel viewModel)
        {
            // ContainsVariable is checked first, so a missing MPUMode means the full install
            // sequence. For example, MPUMode = 0 gives eight pages, while MPUMode = 1 falls
            // through to the six-page list without StartmenuFolderNamePage and LicensingPage.
            if (!Engine.ContainsVariable("MPUMode") || Engine.GetVariableNumeric("MPUMode") == 0)
            {
                return new ObservableCollection<BootstrapperPage>(new BootstrapperPage[]
                    {                        
                        new DetectPage(viewModel),
                        new LanguageSelectionPage(viewModel),
                        new LicenseAgreementPage(viewModel)
                        {
                             LanguageLicenseFileUris = new Dictionary<string, Uri>
                             {
                                  { "en", new Uri("pack://application:,,,/MPManagedBA;component/Licenses/MPLicense.rtf", UriKind.Absolute) },
                                  { "de", new Uri("pack://application:,,,/MPManagedBA;component/Licenses/MPLicense_de.rtf", UriKind.Absolute) }
                             }
                        },
                        new TargetDirectoryPage(viewModel),
                        new StartmenuFolderNamePage(viewModel),
                        new LicensingPage(viewModel, [
                            new ModelProcessorLicenseKind("license_mp_report", "license_mp_report_description"),
                            new ModelProcessorLicenseKind("license_mp_rework", "license_mp_rework_description")
                        ]),                             
                        new StartInstallationPage(viewModel),
                        new FinishPage(viewModel)
                    }
                    .Select((page, i) =>
                    {
                        // StepNumber is the one-based position as a string, so DetectPage gets
                        // "1", LicensingPage "6" and FinishPage "8". Select is lazy, but the
                        // ObservableCollection constructor enumerates it, which assigns each
                        // number once while the collection is built.
                        page.StepNumber = $"{i + 1}";
                        return page;
                    }));
            }

            // This is the short install sequence. Its license file map matches the full sequence
            // and uses the same "en" and "de" codes as MoreTranslations.
            return new ObservableCollection<BootstrapperPage>(new BootstrapperPage[]
                {
                    new DetectPage(viewModel),
                    new LanguageSelectionPage(viewModel),
                    new LicenseAgreementPage(viewModel)
                    {
                        LanguageLicenseFileUris = new Dictionary<string, Uri>
                        {
                            { "en", new Uri("pack://application:,,,/MPManagedBA;component/Licenses/MPLicense.rtf", UriKind.Absolute) },
                            { "de", new Uri("pack://application:,,,/MPManagedBA;component/Licenses/MPLicense_de.rtf", UriKind.Absolute) }
                        }
                    },
                    new TargetDirectoryPage(viewModel),
                    new StartInstallationPage(viewModel),
                    new FinishPage(viewModel)
                }
                .Select((page, i) =>
                {
                    // Numbering follows the shortened list, so TargetDirectoryPage becomes "4" and
                    // StartInstallationPage "5", with no gaps left by the skipped pages.
                    page.StepNumber = $"{i + 1}";
                    return page;
                }));
        }
        
        /// <summary>
        /// Returns translations keyed by language code and then by text key. The keys are exactly
        /// the NameKey and DescriptionKey values given to the two ModelProcessorLicenseKind
        /// options, and only "en" and "de" are covered.
        /// </summary>
        protected override Dictionary<string, Dictionary<string, string>> MoreTranslations()
        {
            return new Dictionary<string, Dictionary<string, string>>
            {
                { "en", new Dictionary<string, string>
                {
                    { "license_mp_report", "ModelProcessor Report" },
                    { "license_mp_report_description", "A ModelProcessor Report License" },
                    { "license_mp_rework", "ModelProcessor Rework" },
                    { "license_mp_rework_description", "A ModelProcessor Rework License" }
                } },
                { "de", new Dictionary<string, string>
                {
                    { "license_mp_report", "ModelProcessor Report" },
                    { "license_mp_report_description", "ModelProcessor als Report-Lizenz lizensieren" },
                    { "license_mp_rework", "ModelProcessor Rework" },
                    { "license_mp_rework_description", "ModelProcessor als Rework-Lizenz lizensieren" }
                } }
            };
        }
        
        /// <summary>
        /// An ILicenseOption that holds translation keys rather than display text. The primary
        /// constructor parameters are copied into readonly fields, so the keys cannot change after
        /// construction.
        /// </summary>
        private class ModelProcessorLicenseKind(string name, string descr) : ILicenseOption
        {
            private readonly string _name = name;
            private readonly string _descr = descr;

            public string NameKey => _name;

            public string DescriptionKey => _descr;
        }
        
        public override ObservableCollection<BootstrapperPage> CreateUninstallPages(ZaldeLixViewModel viewModel)
        {
            return new ObservableCollection<BootstrapperPage>(new BootstrapperPage[]
                {
                    new DetectPage(viewModel),
                    new LanguageSelectionPage(viewModel),
                    new StartInstallationPage(viewModel),
                    new FinishPage(viewModel)
                }
                .Select((page, i) =>
                {
                    // The uninstall sequence has four pages numbered "1" to "4" and skips the
                    // license agreement, directory and licensing pages.
                    page.StepNumber = $"{i + 1}";
                    return page;
                }));
        }

        protected override Window CreateWindow(ZaldeLixViewModel viewModel)
        {
            // The base window is created first, and then the icon is set on the view model found
            // in its DataContext. The explicit cast throws if that DataContext is any other type.
            var window = base.CreateWindow(viewModel);
            ((ZaldeLixViewModel)window.DataContext).Icon =
                new BitmapImage(new Uri("pack://application:,,,/MPManagedBA;component/mp.ico", UriKind.Absolute));
            return window;
        }
    }
}
