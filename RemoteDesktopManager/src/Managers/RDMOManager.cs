using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.RDMOProxy;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Thin internal facade: every member forwards straight to RDMOService, so state and behavior
    /// live there and callers here see the same values.
    /// </summary>
    internal static class RDMOManager
    {
        #region Internal
        internal static bool IsLogged { get { return RDMOService.IsLogged; } }

        internal static bool DisableGoOfflineFromLucidLogin { get { return RDMOService.DisableGoOfflineFromLucidLogin; } set { RDMOService.DisableGoOfflineFromLucidLogin = value; } }

        internal static IRDMOClient WebProxy { get { return RDMOService.WebProxy; } }

        internal static string LoggedUserName { get { return RDMOService.LoggedUserName; } }

        internal static string DEFAULT_SERVER { get { return RDMOService.DEFAULT_SERVER; } }
        /// <summary>
        /// Both flags are passed through unchanged; their meaning is decided by RDMOService.Login.
        /// </summary>
        internal static bool Login(bool forcePromptLucid, bool isFirstLogin)
        {
            return RDMOService.Login(forcePromptLucid, isFirstLogin);
        }

        internal static void ProcessMessages(RDMOLoginEntity rdmoLoginInfo)
        {
            RDMOService.ProcessMessages(rdmoLoginInfo);
        }

        internal static void Logout(bool reset)
        {
            RDMOService.Logout(reset);
        }

        internal static void ShowSaveResultError(SaveResult result, string details)
        {
            RDMOService.ShowSaveResultError(result, details);
        }
        #endregion

        /// <summary>
        /// Body defaults to null when omitted, and that null goes to RDMOService unchanged.
        /// </summary>
        internal static bool SendSchemaMessage(string xml, string body = null)
        {
            return RDMOService.SendSchemaMessage(xml, body);
        }

        /// <summary>
        /// Applies the licence of the signed-in online account to the application. No licence verifies here
        /// (RegistrationManager), so none is applied.
        /// </summary>
        internal static bool ApplyUserLicense()
        {
            return false;
        }

        /// <summary>
        /// The online check of an enterprise serial with its e-mail. No serial verifies (RegistrationManager), so
        /// none is found.
        /// </summary>
        internal static ValidateLicenseOnlineResult SendRegistrationEnterprise(string serial, string email)
        {
            return ValidateLicenseOnlineResult.CouldNotFind;
        }

        /// <summary>
        /// The names of the data sources backed up online (null when no web client is set).
        /// </summary>
        internal static string[] GetBackupDataSources()
        {
            return (WebProxy as RDMOWebApiClient)?.GetBackupDataSources();
        }

        /// <summary>
        /// The signed-in account's e-mail and name (null when no web client is set).
        /// </summary>
        internal static AccountInfoEntity GetAccountInfo()
        {
            return (WebProxy as RDMOWebApiClient)?.GetAccountInfo();
        }
    }
}
