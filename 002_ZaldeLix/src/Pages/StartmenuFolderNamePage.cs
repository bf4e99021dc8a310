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
        private string _startMenuFolderNameName;

        public StartmenuFolderNamePage(ZaldeLixViewModel bootstrapper) : base(bootstrapper)
        {
            // Reads the variable only when it is defined and otherwise starts empty. FormatString
            // resolves any variable references inside the stored value.
            if (bootstrapper.Model.Engine.ContainsVariable("StartMenuFolderName"))
            {
                _startMenuFolderNameName = bootstrapper.Model.Engine.GetVariableString("StartMenuFolderName");
                _startMenuFolderNameName = bootstrapper.Model.Engine.FormatString(_startMenuFolderNameName);
            }
            else _startMenuFolderNameName = "";
            // Writes the resolved name back with formatted set to false, so the engine keeps the
            // literal text rather than re-expanding it.
            Bootstrapper.Model.Engine.SetVariableString("StartMenuFolderName", _startMenuFolderNameName, false);
        }

        public override string NameKey => "page_startmenufolder";

        public string StartMenuFolderName
        {
            get => _startMenuFolderNameName;
            set
            {
                // An equal value returns early, so no change notification or engine write happens.
                if (EqualityComparer<string>.Default.Equals(_startMenuFolderNameName, value)) return;
                SetField(ref _startMenuFolderNameName, value);
                Bootstrapper.Model.Engine.SetVariableString("StartMenuFolderName", value, false);
            }
        }

        public string TitleKey => "page_startmenufolder_title";
        public string TypeTextKey => "page_startmenufolder_type";
    }
}
