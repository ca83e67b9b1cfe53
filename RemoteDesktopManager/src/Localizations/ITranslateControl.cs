/*
 * A control that translates against a root and reports translation errors.
 */
namespace Daldevel.RemoteDesktopManager.Localizations
{
    public interface ITranslateControl
    {
        TranslationErrorItem[] TranslationErrors { get; }

        void Translate(ITranslationRoot root);
    }
}
