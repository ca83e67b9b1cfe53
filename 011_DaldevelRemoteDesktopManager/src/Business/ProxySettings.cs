using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The default proxy of the options. No code of this version reads one of its settings, so it holds none.
    /// </summary>
    [Serializable]
    public class ProxySettings
    {
    }
}
