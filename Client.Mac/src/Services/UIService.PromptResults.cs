/*
 * Declares private nested classes of UIService, each a mutable record that implements one result
 * interface through auto-properties and has no logic or validation of its own. Because they are
 * private, code outside UIService reaches them only through their interfaces. Until assigned, each
 * property holds its type's default: false for flags, null for strings, arrays and objects, and
 * the zero value for enum properties such as Action, TargetType and Result.
 */
using System;
using Foundation;
using AppKit;
using System.Security.Cryptography.X509Certificates;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Config;
using Daldevel.Cloud.ApiWrapper.Json.Response;
using Daldevel.RemoteDesktopManager.Business.Drive.Objects;
using Daldevel.Utils;
using Newtonsoft.Json;
using PasswordManagerAccess.MacApp;
using PasswordManagerAccess.ViewModel;
using Client;
using Core.Json;
using Daldevel.RemoteDesktopManager.Interactions;

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService : IUIService, IService
    {
        #region Private
        /// <summary>
        /// A new instance reports Canceled as false and MasterKey as null until both are assigned.
        /// </summary>
        private class XmlMasterKeyResult : IXmlMasterKeyResult
        {
            public bool Canceled { get; set; }
            public string MasterKey { get; set; }
        }

        /// <summary>
        /// The cancel flag is named Cancel in this class and in several siblings, while others use
        /// Canceled, so code that fills these results must use each class's own property name.
        /// </summary>
        private class UserChallengeResult : IUserChallengeResult
        {
            public bool Cancel { get; set; }
            public string FriendlyName { get; set; }
            public string FriendlyText { get; set; }
        }

        private class UserChallengeQuestionResult : IUserChallengeQuestionResult
        {
            public bool Cancel { get; set; }
            public string Response { get; set; }
        }

        /// <summary>
        /// The five properties are independent, so nothing here clears Login or Password when
        /// Cancel is set.
        /// </summary>
        private class TeamPassCredentialSelectionResult : Core.ITeamPassCredentialSelectionResult
        {
            public string AccountID { get; set; }
            public string AccountName { get; set; }
            public bool Cancel { get; set; }
            public string Login { get; set; }
            public string Password { get; set; }
        }

        private class UserLoginResult : IUserLoginResult
        {
            public bool Cancel { get; set; }
            public string Domain { get; set; }
            public string Password { get; set; }
            public string UserName { get; set; }
        }

        private class SSHLoginResult : Core.ISSHLoginResult
        {
            public bool Cancel { get; set; }
            public string Password { get; set; }
            public string UserName { get; set; }
        }

        /// <summary>
        /// SelectedAccount stays null until assigned, including when Canceled is true.
        /// </summary>
        private class SelectTrueKeyEntryResult : Core.ISelectTrueKeyEntryResult
        {
            public bool Canceled { get; set; }
            public PasswordManagerAccess.TrueKey.Account SelectedAccount { get; set; }
        }

        private class StatusMessageResult : Core.IStatusMessageResult
        {
            public bool Canceled { get; set; }
            public string Message { get; set; }
        }

        /// <summary>
        /// This result has no cancel flag, so the outcome is carried by Action, which defaults to
        /// the enum's zero value, and ApplyToAll defaults to false.
        /// </summary>
        private class SkipStopReplaceResult : ISkipStopReplaceResult
        {
            public FileMovingAction Action { get; set; }
            public bool ApplyToAll { get; set; }
        }

        private class SQLiteLoginResult : ISQLiteLoginResult
        {
            public bool Cancel { get; set; }
            public string Password { get; set; }
        }

        /// <summary>
        /// RememberCredentials is an ordinary flag stored as given, alongside the domain, user name
        /// and password strings.
        /// </summary>
        private class SQLServerLoginResult : ISQLServerLoginResult
        {
            public bool Cancel { get; set; }
            public string Domain { get; set; }
            public string Password { get; set; }
            public bool RememberCredentials { get; set; }
            public string UserName { get; set; }
        }

        /// <summary>
        /// The outcome is a Windows Forms DialogResult rather than a bool flag, and it defaults to
        /// DialogResult.None. TemplateId is a single string and TemplateIds is a Guid array; both
        /// are stored as given, and no code here checks that they agree.
        /// </summary>
        private class SelectTemplateResult : Core.ISelectTemplateResult
        {
            public System.Windows.Forms.DialogResult Result { get; set; }
            public string TemplateId { get; set; }
            public Guid[] TemplateIds { get; set; }
            public bool UseCredentialsFromTemplate { get; set; }
        }

        private class SharePasswordResult : Core.ISharePasswordResult
        {
            public bool Canceled { get; set; }
            public string Key { get; set; }
            public string Passphrase { get; set; }
            public bool TrustThisDevice { get; set; }
        }

        /// <summary>
        /// EmailInfo stays null until assigned, and the two Send flags default to false.
        /// </summary>
        private class SupportMessageResult : Core.ISupportMessageResult
        {
            public bool Canceled { get; set; }
            public EmailInfo EmailInfo { get; set; }
            public bool SendDataSourceInfo { get; set; }
            public bool SendDiagnostic { get; set; }
        }

        /// <summary>
        /// This class holds only one flag and has no cancel flag, so a fresh instance reports
        /// false.
        /// </summary>
        private class SystemMessageResult : ISystemMessageResult
        {
            public bool DontShowMessageAgain { get; set; }
        }

        /// <summary>
        /// TargetType keeps the enum's zero value unless it is set, even when Canceled is true.
        /// </summary>
        private class TerminalTargetTypeResult : ITerminalTargetTypeResult
        {
            public bool Canceled { get; set; }
            public BatchActionDaldevelTerminalConnectionType TargetType { get; set; }
        }


        /// <summary>
        /// AlwaysTrust and Canceled are set independently, and no code here relates one to the
        /// other.
        /// </summary>
        private class UntrustedCertificateResult : IUntrustedCertificateResult
        {
            public bool AlwaysTrust { get; set; }
            public bool Canceled { get; set; }
        }

        /// <summary>
        /// This result carries a password but no user name.
        /// </summary>
        private class ZohoLoginResult : IZohoLoginResult
        {
            public bool Cancel { get; set; }
            public string Password { get; set; }
        }
        #endregion
    }
}
