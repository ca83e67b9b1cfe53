using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class WebConnection : IWebConnection
    {
        string IWebConnection.WebBrowserDomain => Domain;

        string IWebConnection.WebBrowserPassword => Password;

        string IWebConnection.WebBrowserUrl => this.GetWebBrowserUrl();

        string IWebConnection.WebBrowserUserName => UserName;

        BrowserExtensionMetaData IWebConnection.ToBrowserExtensionMetaData() => GetBrowserExtensionMetaData();

        /// <summary>
        /// The address the web view opens: like IAutoFillConnection.Url, the one set through SetWebBrowserUrl; the
        /// kinds with their own address field (iDRAC, iLO) give that one.
        /// </summary>
        protected virtual string GetWebBrowserUrl() => this.webBrowserUrl;

        [DefaultValue("")]
        public string OTPApplication { get; set; } = string.Empty;

        [DefaultValue("")]
        public string OTPAccount { get; set; } = string.Empty;

        public WebBrowserApplication WebBrowserApplication { get; set; }

        public bool AllowAnyAdditionalHosts { get; set; }

        public bool ProxyEnabled { get; set; }

        [DefaultValue("")]
        public string DefaultDownloadPath { get; set; } = string.Empty;

        public ChromeDownloadAction DefaultDownloadAction { get; set; }

        public bool OverrideDefaultDownloadPath { get; set; }

        public bool OpenInNewWindow { get; set; }

        public bool DisableSameOriginPolicy { get; set; }

        public bool DisableLoadingMessages { get; set; }

        public bool DisableAutoFillOnNewTab { get; set; }

        public bool ClearCache { get; set; }

        private readonly System.Collections.Generic.List<EquivalentUrlItem> equivalentUrlItems = new System.Collections.Generic.List<EquivalentUrlItem>();

        /// <summary>
        /// The other addresses the site is also known by.
        /// </summary>
        [XmlIgnore]
        public System.Collections.Generic.List<EquivalentUrlItem> EquivalentUrlItemsList => this.equivalentUrlItems;

        public EquivalentUrlItem[] EquivalentUrlItems
        {
            get => this.equivalentUrlItems.ToArray();
            set
            {
                this.equivalentUrlItems.Clear();
                this.equivalentUrlItems.AddRange(value ?? Array.Empty<EquivalentUrlItem>());
            }
        }

        // Read and written by the macOS editors (Client.Scaffolds models).
        public string EquivalentURLs { get; set; }
        public bool SkipCredentialConfirmationBasicAuth { get; set; }

        // Read and written by the GTK website editor (WebBrowserConnectionSettingsView) and read by the web views.
        public Daldevel.RemoteDesktopManager.Managers.WebBrowserExtensionMode WebBrowserExtensionMode { get; set; }

        public WebPrivateSessionMode PrivateSessionMode { get; set; }

        /// <summary>
        /// The external browser's user data folder and profile (empty: the browser's own).
        /// </summary>
        [DefaultValue("")]
        public string UserDataPath { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ProfileFolderName { get; set; } = string.Empty;

        /// <summary>
        /// Where the custom script the website runs comes from: the entry's own text (CustomJavaScript, kept for
        /// NoScript and Embedded) or a JavaScript session tool (CustomJavaScriptLinkID, for LinkedSessionTool).
        /// </summary>
        public WebBrowserCustomScriptType CustomJavaScriptType { get; set; }

        [DefaultValue("")]
        public string CustomJavaScriptLinkID { get; set; } = string.Empty;
    }
}
