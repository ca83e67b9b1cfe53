using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Another address a site is also known by, and how a browser's address is compared with it.
    /// </summary>
    [Serializable]
    [SharedModel]
    public class EquivalentUrlItem
    {
        public BrowserExtensionLinkerCompareType CompareType { get; set; }

        public string Url { get; set; } = string.Empty;
    }
}
