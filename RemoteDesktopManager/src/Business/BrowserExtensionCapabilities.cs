using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What the server lets the browser extension do; it reports it along with its other information (WebServerInfo).
    /// No member is read yet: the server's information is kept and handed on as a whole.
    /// </summary>
    [Serializable]
    public class BrowserExtensionCapabilities
    {
    }
}
