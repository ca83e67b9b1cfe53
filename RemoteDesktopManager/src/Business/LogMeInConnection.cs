/*
 * Describes a web connection whose login fields are named by the overridden control-id properties,
 * plus a dashboard login kept apart from the main credentials. DashboardPassword and RssUrl are
 * plain-text views over SafePasswordDashboard and SafeRssUrl, encrypted with one class key, and
 * only the encrypted forms are serialized. GetAutoFillLoginInfo builds a separate WebConnection
 * for the dashboard sign-in. It takes credentials from a referenced credential entry or else from
 * DashboardEmail and DashboardPassword. A parent of type LogMeIn can push a user name or password
 * in through the OnUpdate overrides.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using System.Xml.Serialization;
    using global::RemoteDesktopManager.AddOn;

    [Serializable]
    public partial class LogMeInConnection : WebConnection
    {
        /// <summary>
        /// ClearPassword sets the inherited Password through its setter. Every string starts empty
        /// to match its DefaultValue("") attribute, since XmlSerializer omits default-valued
        /// members and a missing element then keeps the constructor's value.
        /// </summary>
        public LogMeInConnection()
        {
            ClearPassword();

            UserName = string.Empty;
            AutoFillLogin = true;

            Url = string.Empty;

            RssImportName = string.Empty;
            RssChannel = string.Empty;
            SafeRssUrl = string.Empty;

            //Dashboard
            DashboardPassword = string.Empty;
            DashboardEmail = string.Empty;
            DashboardHostUrl = string.Empty;
            DashboardCredentialConnectionID = string.Empty;
        }

        [System.ComponentModel.DefaultValue("")]
        public string DashboardCredentialConnectionID { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string DashboardEmail { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string DashboardHostUrl { get; set; }

        /// <summary>
        /// Persisted only through SafePasswordDashboard under this class's Key; null and empty both
        /// store as empty, and an empty stored value reads back as empty without decrypting.
        /// </summary>
        [XmlIgnore]
        public string DashboardPassword
        {
            get
            {
                return string.IsNullOrEmpty(SafePasswordDashboard) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafePasswordDashboard, Key);
            }
            set
            {
                SafePasswordDashboard = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, Key);
            }
        }

        [System.ComponentModel.DefaultValue(LogMeInMode.DesktopShortcut)]
        public LogMeInMode Mode { get; set; }

        /// <summary>
        /// Password control id in the web page
        /// </summary>
        public override string PasswordControlId
        {
            get { return "input-pwd"; }
        }

        [System.ComponentModel.DefaultValue("")]
        public string RssChannel { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string RssImportName { get; set; }

        /// <summary>
        /// Encrypted into SafeRssUrl in the same way, and with the same Key, as DashboardPassword.
        /// </summary>
        [XmlIgnore]
        public string RssUrl
        {
            get
            {
                return string.IsNullOrEmpty(SafeRssUrl) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeRssUrl, Key);
            }
            set
            {
                SafeRssUrl = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, Key);
            }
        }

        [System.ComponentModel.DefaultValue("")]
        public string SafePasswordDashboard { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string SafeRssUrl { get; set; }
        
        [System.ComponentModel.DefaultValue(false)]
        public bool SandboxProcess { get; set; }

        public override string SubmitControlId
        {
            get
            {
                return DisableAutoSubmit ? "ctl05_btnSignIn" : string.Empty;
            }
        }

        public override bool SubmitWithoutUserName
        {
            get
            {
                return true;
            }
        }

        [System.ComponentModel.DefaultValue("")]
        public string Url { get; set; }

        /// <summary>
        /// Login control id in the web page
        /// </summary>
        public override string UserNameControlId
        {
            get { return "input-username"; }
        }

        [System.ComponentModel.DefaultValue(WebBrowserApplication.Default)]
        public WebBrowserApplication WebBrowserApplication { get; set; }

        /// <summary>
        /// Runs the base clearing first, then empties UserName and Domain; the password is cleared
        /// separately by OnClearPassword.
        /// </summary>
        public override void OnClearArguments()
        {
            base.OnClearArguments();

            this.UserName = string.Empty;
            this.Domain = string.Empty;
        }

        public override void OnClearPassword()
        {
            base.OnClearPassword();
            Password = string.Empty;
        }

        /// <summary>
        /// Shallow copy via MemberwiseClone; any reference-typed fields end up shared with the
        /// original.
        /// </summary>
        public LogMeInConnection Clone()
        {
            var ret = MemberwiseClone() as LogMeInConnection;

            return ret;
        }

        /// <summary>
        /// Builds a new WebConnection instead of changing this one. The submit id depends on the
        /// browser setting of cn.LogMeIn rather than of this instance, and a null cn gets
        /// "btnSignin". Example: with DashboardCredentialConnectionID set and cn non-null,
        /// credentials are resolved through CredentialTypeManager. With cn null the else branch
        /// runs, and DashboardEmail and DashboardPassword are used even though an id is set.
        /// </summary>
        public WebConnection GetAutoFillLoginInfo(Connection cn)
        {
            var autoFillInfo = new WebConnection();
            autoFillInfo.UserNameControlId = "input-username";
            autoFillInfo.PasswordControlId = "input-pwd";
            autoFillInfo.AutoSubmit = !this.DisableAutoSubmit;

            if (cn != null && cn.LogMeIn.WebBrowserApplication == WebBrowserApplication.GoogleChrome)
            {
                autoFillInfo.SubmitControlId = "input-signin";
            }
            else
            {
                autoFillInfo.SubmitControlId = "btnSignin";
            }

            if (!string.IsNullOrEmpty(this.DashboardCredentialConnectionID) && cn != null)
            {
                var creds = Managers.CredentialTypeManager.GetCredentialResolved(cn, DashboardCredentialConnectionID, CredentialRepositoryDestination.LogMeIn);
                // If resolution yields null, UserName and Password keep whatever a new
                // WebConnection starts with; DashboardEmail is not used as a fallback in that
                // case.
                if (creds != null)
                {
                    autoFillInfo.UserName = creds.UserName;
                    autoFillInfo.Password = creds.Password;
                }
            }
            else
            {
                autoFillInfo.UserName = DashboardEmail;
                autoFillInfo.Password = DashboardPassword;
            }

            // Set whether or not any credentials were found.
            autoFillInfo.AutoFillLogin = true;

            return autoFillInfo;
        }

        /// <summary>
        /// Applies only when the parent is of type ConnectionType.LogMeIn and the value is
        /// non-null; otherwise it returns false and leaves Password unchanged.
        /// </summary>
        protected internal override bool OnUpdatePassword(Connection parent, ConnectionType parentType, string name,
            string value)
        {
            if (parentType != ConnectionType.LogMeIn)
                return false;

            if (value == null)
                return false;

            Password = value;
            return true;
        }

        /// <summary>
        /// Same gating as OnUpdatePassword, writing UserName instead; an empty string is accepted.
        /// </summary>
        protected internal override bool OnUpdateUserName(Connection parent, ConnectionType parentType, string name,
            string value)
        {
            if (parentType != ConnectionType.LogMeIn)
                return false;

            if (value == null)
                return false;

            UserName = value;
            return true;
        }

        /// <summary>
        /// Shared key for both DashboardPassword and RssUrl; changing it would stop already stored
        /// values from decrypting to their original text.
        /// </summary>
        private static string Key
        {
            get { return "C96DEB8D-45FD-4609-939D-39647B999E33"; }
        }

        private void ClearPassword()
        {
            Password = string.Empty;
        }
    }
}
