using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Which tabs the navigation pane shows. Every tab is shown until the user hides it.
    /// </summary>
    [Serializable]
    public class UILayoutOption
    {
        [DefaultValue(true)]
        public bool ShowTabAccountView { get; set; } = true;

        [DefaultValue(true)]
        public bool ShowTabFavorites { get; set; } = true;

        [DefaultValue(true)]
        public bool ShowTabGlobalConnections { get; set; } = true;

        [DefaultValue(true)]
        public bool ShowTabOpenedConnections { get; set; } = true;

        [DefaultValue(true)]
        public bool ShowTabPamVault { get; set; } = true;

        [DefaultValue(true)]
        public bool ShowTabPersonalConnections { get; set; } = true;

        [DefaultValue(true)]
        public bool ShowTabSELROVIA { get; set; } = true;
    }
}
