/*
 * Licensing page that lets the user pick a license option and a license server and mirrors both
 * into the engine variables ChosenLicense and LicenseServer. The constructor seeds the values from
 * existing variables or from the first option, then writes them back. After that the property
 * setters update the variables whenever a value changes. ChosenLicenseOption is the selected
 * object, while ChosenLicense holds the option's NameKey string that ends up in the engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZaldeLix.Pages
{
    public class LicensingPage : BootstrapperPage
    {
        private string _chosenLicense;
        public IList<ILicenseOption> Options { get; }

        private string _licenseServer;

        protected I18NConverter Translator { get; } = new();

        public LicensingPage(ZaldeLixViewModel bootstrapper, IList<ILicenseOption> options) : base(bootstrapper)
        {
            Options = options;


            // An existing variable is formatted, expanding engine references in it, then matched
            // against option NameKeys; with no match the option is null and the formatted text
            // stays as ChosenLicense.
            if (bootstrapper.Model.Engine.ContainsVariable("ChosenLicense"))
            {
                _chosenLicense = bootstrapper.Model.Engine.FormatString(bootstrapper.Model.Engine.GetVariableString("ChosenLicense"));
                ChosenLicenseOption = options.FirstOrDefault(o => o.NameKey.Equals(_chosenLicense));
            }
            else
            {
                if (options.Count > 0)
                {
                    // The translated name is stored first, but assigning ChosenLicenseOption then
                    // replaces it with options[0].NameKey through the ChosenLicense setter, so
                    // that key is what gets written to the engine.
                    _chosenLicense = (string)Translator.Convert(new object[] { options[0].NameKey }, typeof(string), null,
                        null);
                    ChosenLicenseOption = options[0];
                }
                else
                {
                    _chosenLicense = "";
                    ChosenLicenseOption = null;
                }
            }

            if (bootstrapper.Model.Engine.ContainsVariable("LicenseServer"))
            {
                _licenseServer = bootstrapper.Model.Engine.FormatString(bootstrapper.Model.Engine.GetVariableString("LicenseServer"));
            }
            else
            {
                _licenseServer = "";
            }

            //So the Bootstrapper get the right value on reset to pass them to msiexec
            bootstrapper.Model.Engine.SetVariableString("ChosenLicense", _chosenLicense, false);
            bootstrapper.Model.Engine.SetVariableString("LicenseServer", _licenseServer, false);
        }

        private ILicenseOption _chosenLicenseOption;

        public ILicenseOption ChosenLicenseOption
        {
            get => _chosenLicenseOption;
            set
            {
                // Only a non-null option updates ChosenLicense; clearing the selection keeps the
                // last license string.
                SetField(ref _chosenLicenseOption, value);

                if (value != null) ChosenLicense = value.NameKey;
            }
        }

        public override string NameKey => "page_licensing";
        public string InfoKey => "page_licensing_info";
        public string LicenseServerHeadingKey => "page_licensing_server_title";
        public string LicenseServerDescriptionKey => "page_licensing_server_description";
        public string LicenseHeaderKey => "page_licensing_license_title";
        public string LicenseDescriptionKey => "page_licensing_license_description";
        public string TitleKey => "page_licensing_title";
        public string LicenseServer
        {
            get => _licenseServer;
            set
            {
                // An unchanged value returns early, so the engine variable is written only on a
                // real change, and it is stored as a literal rather than a formatted string.
                if (EqualityComparer<string>.Default.Equals(_licenseServer, value)) return;

                SetField(ref _licenseServer, value);

                Bootstrapper.Model.Engine.SetVariableString("LicenseServer", value, false);
            }
        }

        public string ChosenLicense
        {
            get => _chosenLicense;
            set
            {
                if (EqualityComparer<string>.Default.Equals(_chosenLicense, value)) return;

                SetField(ref _chosenLicense, value);

                Bootstrapper.Model.Engine.SetVariableString("ChosenLicense", value, false);
            }
        }
    }
}
