/*
 * Root of a translation pass that collects error items, singly or in batches, and wraps itself as
 * a control.
 */
namespace Daldevel.RemoteDesktopManager.Localizations;

public interface ITranslationRoot
{
    string Name { get; }
    TranslationErrorItem[] TranslationErrors { get; }
    void AddTranslationErrorItem(string controlName, string defaultText);
    void AddTranslationErrorItems(TranslationErrorItem[] items);
    IControlWrapper ToControl();
}
