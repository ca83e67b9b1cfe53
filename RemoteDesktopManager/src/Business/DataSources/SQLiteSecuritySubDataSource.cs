/*
 * Reports fixed security capabilities for SQLite by overriding the base class flags with constant
 * values.
 */
using Daldevel.RemoteDesktopManager.Business.Helpers;


namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class SQLiteSecuritySubDataSource : DatabaseSecuritySubDataSource
    {
        /// <summary>
        /// Returns true unconditionally; no user or role lookup happens here.
        /// </summary>
        public override bool IsSystemAdministrator { get { return true; } }
        public override bool IsWindowsAuthenticationSupported { get { return false; } }
        public override bool IsLicensesSupported { get { return true; } }
        public override bool IsOfflineTwoFactorSupported { get { return true; } }
    }
}
