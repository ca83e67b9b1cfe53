/*
 * Web connection settings for Windows Admin Center with a Url property. The constructor empties
 * Url, the user name and the password, and turns AutoFillLogin on. Each reset override runs the
 * base reset first and then clears this type's own fields. SetPassword and SetUserName apply a
 * value only when the connection type is WindowsAdminCenter and the value is not null. Otherwise
 * they return false, so the caller can tell that nothing was applied.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using System.ComponentModel;
  
    [Serializable()]
    public partial class WindowsAdminCenterConnection : WebConnection
    {
        public WindowsAdminCenterConnection()
        {
            Url = string.Empty;
            UserName = string.Empty;
            Password = string.Empty;
            AutoFillLogin = true;
        }

        [DefaultValue("")]
        public string Url { get; set; }

        /// <summary>
        /// Clears the user name and domain but keeps the password, which ResetCredentials clears.
        /// </summary>
        public override void ResetAuthentication()
        {
            base.ResetAuthentication();
            UserName = string.Empty;
            Domain = string.Empty;
        }

        public override void ResetCredentials()
        {
            base.ResetCredentials();
            Password = string.Empty;
        }

        public WindowsAdminCenterConnection Clone()
        {
            WindowsAdminCenterConnection obj = this.MemberwiseClone() as WindowsAdminCenterConnection;
            return obj;
        }

        protected internal override bool SetPassword(Connection connection, ConnectionType connectionType, string cryptoKey, string value)
        {
            // An empty string is accepted and only null is rejected. The connection and cryptoKey
            // arguments are not used here.
            if (connectionType != ConnectionType.WindowsAdminCenter || value == null)
                return false;

            Password = value;
            return true;
        }

        protected internal override bool SetUserName(Connection connection, ConnectionType connectionType, string cryptoKey, string value)
        {
            if (connectionType != ConnectionType.WindowsAdminCenter || value == null)
                return false;
            UserName = value;
            return true;
        }
    }
}
