using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A view that shows an entry's values: the entry that revealing or copying them is recorded against,
    /// and the engine it belongs to (the current one unless the view says otherwise).
    /// </summary>
    public interface ITouchConnection
    {
        Connection TouchConnection { get; }

        IConnectionEngine Engine => EngineCurrencyManager.CurrentUIEngine;
    }
}
