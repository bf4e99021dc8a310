/*
 * Language selection page that only supplies resource keys for its name, title and prompt and
 * holds no selection state of its own.
 */
namespace ZaldeLix.Pages
{
    public class LanguageSelectionPage : BootstrapperPage
    {
        public LanguageSelectionPage(ZaldeLixViewModel bootstrapper) : base(bootstrapper)
        {
        }

        public override string NameKey => "page_languageselection";

        public string SelectionTextKey => "languageselection_please";

        public string TitleKey => "languageselection_title";
    }
}
