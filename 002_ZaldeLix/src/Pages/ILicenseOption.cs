/*
 * Describes a license option by localization keys for its name and description.
 */
namespace ZaldeLix.Pages
{
    public interface ILicenseOption
    {
        string NameKey { get; }
        string DescriptionKey { get; }
    }
}
