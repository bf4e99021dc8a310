/*
 * Translates a key and, when the text is flagged as formatted, inserts the engine's WixBundleName
 * value into it.
 */
namespace ZaldeLix.Pages
{
    public class I18NProductTitleFormattedConverter : I18NConverter
    {
        public override string Convert(string i18NKey, ZaldeLixViewModel vm)
        {
            var text = Convert(i18NKey, vm, out bool isFormatted);
            if (isFormatted) return string.Format(text, vm.Model.Engine.GetVariableString("WixBundleName"));
            else return text;
        }
    }
}
