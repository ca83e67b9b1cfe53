/*
 * Shared-model display modes for a connection, numbered by declaration order; since External is 0,
 * an unset field reads as External rather than Default.
 */
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Define how the connection will be displayed
    /// </summary>
    [SharedModel]
    public enum ConnectionDisplayMode
    {
        /// <summary>
        /// Default comes after External and Embedded, so it is not zero.
        /// </summary>
        [Description("External")]
        External,

        [Description("Embedded")]
        Embedded,

        [Description("Default")]
        Default,

        /// <summary>
        /// Unknown (3) has no Description, though it sits between described members.
        /// </summary>
        Unknown,

        [Description("Undocked")]
        Undocked,
        /// <summary>
        /// Tile begins the run of members without a Description, at 5, which ends with
        /// WindowEmbedded at 47.
        /// </summary>
        Tile,
        InternalMono,
        FullScreen,
        FixedSize,
        Popup,
        Dialog,
        EmbeddedMarkdown,
        Alone,
        Session,
        Standalone,
        Console,
        Normal,
        PopupWindow,
        Panel,
        Maximized,
        MultiMonitor,
        SpanMonitors,
        Windowed,
        VirtualFullScreen,
        Auto,
        DefaultSize,
        AllMonitors,
        Minimized,
        FullscreenAll,
        Undefined,
        MstscFullScreen,
        RdclientFullScreen,
        New,
        Tab,
        Applications,
        EmbeddedInNewTab,
        EmbeddedInNewTabWithToolbarAndTab,
        Web,
        NewTab,
        EmbeddedWindow,
        EmbeddedTab,
        Integrated,
        Monitor,
        MultiMon,
        IncognitoPopup,
        EmbeddedWithToolbar,
        DetachedEmbedded,
        WindowEmbedded,
        /// <summary>
        /// Fullscreen reuses the value of FullScreen, 7.
        /// </summary>
        Fullscreen = FullScreen,
    }
}
