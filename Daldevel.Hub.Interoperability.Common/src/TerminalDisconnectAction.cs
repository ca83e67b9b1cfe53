using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Default is 0, so an unset value means Default.
    /// </summary>
    [AngularModelGenerator]
    public enum TerminalDisconnectAction
    {
        Default = 0,
        Close = 1,
        KeepOpen = 2,
        Reconnect = 3,

        // The names the GTK terminals use for the same choices.
        Unset = Default,
        ReconnectWhileHasOpenTab = KeepOpen,
        ReconnectWhileHasOpenTabTenTimes = Reconnect,
    }
}
