namespace Daldevel.RemoteDesktopManager
{
    /// <summary>How the GTK ribbon shows its buttons (RibbonControlDecorator, the ribbon preferences).</summary>
    public enum RibbonStyle
    {
        Auto,
        Hidden,
        IconLarge,
        Large,
        Compact,
        Collapsed,
        TextOnly,
    }

    /// <summary>The ribbon tab selected on start; values with no page of their own fall back to the File page.</summary>
    public enum RibbonTabType
    {
        File,
        Files,
        Home,
        HomeErsatz,
        Session,
        Edit,
        Actions,
        View,
        Manage,
        Admin,
        Report,
        Tools,
        ToolsPlugIn,
        Window,
        Help,
    }
}

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    public partial class Option
    {
        public RibbonStyle RibbonStyle { get; set; }

        public RibbonTabType DefaultTabSelectedOnStart { get; set; }
    }
}
