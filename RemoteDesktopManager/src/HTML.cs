/*
 * Two HTML export enums with implicit values. Appearance is Light = 0 or Dark = 1, and mode runs
 * from Default = 0 to Wiki = 19.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum HtmlExportAppearance
    {
        Light,
        Dark
    }

    public enum HtmlExportMode
    {
        Default,
        Classic,
        Overview,
        Dataview,
        Link,
        Intranet,
        Terminal,
        Export,
        Web,
        Generate,
        Interactive,
        NoCrypto,
        Crypto,
        Application,
        DaldevelSend,
        Full,
        big,
        Html,
        Normal,
        Wiki,
    }
}
