/*
 * Wizard page for the install folder, mirrored into the engine's InstallFolder variable. The
 * constructor expands the variable once and writes the resolved path back. After that, both typing
 * into InstallFolder and picking a folder through BrowseCommand go through the same setter, which
 * also updates the engine.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using WixToolset.BootstrapperApplicationApi;
using MessageBox = System.Windows.MessageBox;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

namespace ZaldeLix.Pages
{
    public class TargetDirectoryPage : BootstrapperPage
    {
        private readonly RelayCommand _browseCommand;
        private string _installFolder;
        protected I18NConverter Translator { get; } = new I18NConverter();

        /// <summary>
        /// Opens a Windows Forms folder picker at the current folder, titled with the localized
        /// browse text with the product title inserted at its placeholder. Only OK or Yes applies
        /// the choice; cancelling leaves the folder unchanged.
        /// </summary>
        void Browse()
        {
            var dialog = new FolderBrowserDialog()
            {
                ShowNewFolderButton = true,
                SelectedPath = InstallFolder,
                InitialDirectory = InstallFolder,
                RootFolder = Environment.SpecialFolder.Desktop,
                Description = string.Format(Translator.Convert(BrowseTextKey, Bootstrapper), Bootstrapper.ProductTitle),
                UseDescriptionForTitle = true
            };
            switch (dialog.ShowDialog())
            {
                case System.Windows.Forms.DialogResult.OK:
                case System.Windows.Forms.DialogResult.Yes:
                    // A trailing separator is trimmed except from a root, so "C:\Programs\" becomes
                    // "C:\Programs" and "C:\" stays.
                    InstallFolder = System.IO.Path.TrimEndingDirectorySeparator(dialog.SelectedPath);
                    break;
            }
        }

        public TargetDirectoryPage(ZaldeLixViewModel bootstrapper) : base(bootstrapper)
        {
            // FormatString resolves variable references in the stored value. Writing the result
            // back with formatted set to false leaves the engine holding the concrete path.
            _installFolder = bootstrapper.Model.Engine.FormatString(bootstrapper.Model.Engine.GetVariableString("InstallFolder"));
            Bootstrapper.Model.Engine.SetVariableString("InstallFolder", _installFolder, false);
            _browseCommand = new RelayCommand(Browse);
        }

        public override string NameKey => "page_targetdirectory";

        public string BrowseButtonText => "page_targetdirectory_browse";

        public string BrowseTextKey => "page_targetdirectory_browseheading";

        public string TitleKey => "page_targetdirectory_title";

        public ICommand BrowseCommand => _browseCommand;

        public string InstallFolder
        {
            get => _installFolder;
            set
            {
                // An equal value returns early, so no notification or engine write happens.
                if (EqualityComparer<string>.Default.Equals(_installFolder, value)) return;
                SetField(ref _installFolder, value);
                Bootstrapper.Model.Engine.SetVariableString("InstallFolder", value, false);
            }
        }
    }
}
