/*
 * Wizard page that holds the start-menu folder name and keeps it in step with the engine's
 * StartMenuFolderName variable. The constructor reads and expands the variable, and every later
 * change is written back.
 */
using System.Collections.Generic;

namespace ZaldeLix.Pages
{
    public class StartmenuFolderNamePage : BootstrapperPage
    {
        private string _startMenuFolderName;

        public StartmenuFolderNamePage(ZaldeLixViewModel bootstrapper) : base(bootstrapper)
        {
            // Reads the variable only when it is defined and otherwise starts empty. FormatString
            // resolves any variable references inside the stored value.
            if (bootstrapper.Model.Engine.ContainsVariable("StartMenuFolderName"))
            {
                _startMenuFolderName = bootstrapper.Model.Engine.GetVariableString("StartMenuFolderName");
                _startMenuFolderName = bootstrapper.Model.Engine.FormatString(_startMenuFolderName);
            }
            else _startMenuFolderName = "";
            // Writes the resolved name back with formatted set to false, so the engine keeps the
            // literal text rather than re-expanding it.
            Bootstrapper.Model.Engine.SetVariableString("StartMenuFolderName", _startMenuFolderName, false);
        }

        public override string NameKey => "page_startmenufolder";

        public string StartMenuFolderName
        {
            get => _startMenuFolderName;
            set
            {
                // An equal value returns early, so no change notification or engine write happens.
                if (EqualityComparer<string>.Default.Equals(_startMenuFolderName, value)) return;
                SetField(ref _startMenuFolderName, value);
                Bootstrapper.Model.Engine.SetVariableString("StartMenuFolderName", value, false);
            }
        }

        public string TitleKey => "page_startmenufolder_title";
        public string TypeTextKey => "page_startmenufolder_type";
    }
}
