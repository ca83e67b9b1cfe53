/*
 * Declares the AddEntryMode values, numbered implicitly from Default (0) to UserPreferenceMode
 * (9).
 */
namespace Daldevel.RemoteDesktopManager
{ 
    [SharedModel]
    public enum AddEntryMode
    {
        Default,
        TemplateListWithBlank,
        TemplateListOnly,
        NoTemplate,
        CurrentRootFolder,
        CreateNew,
        Direct,
        AskWhenMultiple,
        Application,
        UserPreferenceMode,
    }
}
