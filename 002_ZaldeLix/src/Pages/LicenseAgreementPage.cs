/*
 * License agreement page that maps language codes to packed RTF license resources and enables Next
 * only once the user has accepted the license.
 */
using System;
using System.Collections.Generic;

namespace ZaldeLix.Pages
{
    public class LicenseAgreementPage : BootstrapperPage
    {
        public LicenseAgreementPage(ZaldeLixViewModel bootstrapper) : base(bootstrapper)
        {
        }

        private Dictionary<string, Uri> _languageLicenseFileUris;
        public Dictionary<string, Uri> LanguageLicenseFileUris
        {
            // Built lazily on first read with English and German entries unless a map was assigned
            // first. The view's converter falls back to the "en" entry, so any replacement map
            // needs that key.
            get => _languageLicenseFileUris ?? (_languageLicenseFileUris = new()
            {
                { "en", new Uri("pack://application:,,,/ZaldeLix;component/resources/License_en.rtf", UriKind.RelativeOrAbsolute)},
                { "de", new Uri("pack://application:,,,/ZaldeLix;component/resources/License_de.rtf", UriKind.RelativeOrAbsolute)}
            });
            set
            {
                SetField(ref _languageLicenseFileUris, value);
            }
        }

        public override string NameKey => "page_license";

        public string AcceptTextKey => "page_license_acceptbox";

        private bool _licenseAccepted;
        public bool LicenseAccepted
        {
            get => _licenseAccepted;
            set
            {
                if (value == _licenseAccepted) return;
                SetField(ref _licenseAccepted, value);
                // Next is enabled straight from LicenseAccepted, so this notice keeps the button
                // in step with the checkbox.
                OnPropertyChanged("NextButtonEnabled");
            }
        }

        public override bool NextButtonEnabled => LicenseAccepted;

        public string TitleKey => NameKey;
    }
}
