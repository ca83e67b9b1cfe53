using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class BeyondTrustPasswordSafeConsoleConnection
    {
        [DefaultValue("")]
        public string DefaultDownloadPath { get; set; } = string.Empty;

        public ChromeDownloadAction DefaultDownloadAction { get; set; }

        public bool OverrideDefaultDownloadPath { get; set; }

        public bool OpenInNewWindow { get; set; }

        public bool DisableSameOriginPolicy { get; set; }

        public bool DisableLoadingMessages { get; set; }

        public bool DisableAutoFillOnNewTab { get; set; }

        public bool ClearCache { get; set; }
    }
}
