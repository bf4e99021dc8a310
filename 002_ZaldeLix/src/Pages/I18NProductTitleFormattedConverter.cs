/*
 * Translates a key and, when a translation is found, inserts the engine's WixBundleName value
 * into it.
 */
namespace ZaldeLix.Pages
{
    public class I18NProductTitleFormattedConverter : I18NConverter
    {
        public override string Convert(string i18NKey, ZaldeLixViewModel vm)
        {
            var text = Convert(i18NKey, vm, out bool foundTranslation);
            if (foundTranslation) return string.Format(text, vm.Model.Engine.GetVariableString("WixBundleName"));
            else return text;
        }
    }
}
