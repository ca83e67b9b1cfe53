/*
 * Base class for credential resolvers. It holds the username, domain, password and related
 * metadata that subclasses fill in during Execute, and exposes them directly or as a
 * CredentialInfo. The mode chosen at construction decides whether the message helpers display
 * anything. Execute here only records the engine and an analytics event; subclasses override it,
 * call it first, and override the prompt and dynamic-value hooks, which do nothing by default.
 * GetCredentialDynamicValue maps a destination to the dynamic value stored on the matching part of
 * the owner connection.
 */
using System;
using System.Security;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialResolver
    {
        /// <summary>
        /// Backing field for CurrentResolverEngine; it stays null until it is assigned or first
        /// read.
        /// </summary>
        private ConnectionEngine currentEngine;

        /// <summary>
        /// The password is held only as a SecureString; the Password property converts it on every
        /// access.
        /// </summary>
        private SecureString password;

        public CredentialResolver(CredentialsConnection credentialsConnection, CredentialResolveMode credentialResolveMode = CredentialResolveMode.Business)
        {
            this.credentialsConnection = credentialsConnection;
            CredentialResolveMode = credentialResolveMode;

            //Default value is true, but plugins can override those
            CanUseInsecure = true;
            CanViewPassword = true;
            CanUsePassword = true;
        }

        public string AssociatedEmail { get; protected set; }
        public bool CanUseInsecure { get; set; }
        public bool CanUsePassword { get; set; }
        public bool CanViewPassword { get; set; }
        /// <summary>
        /// Silent mode suppresses all three message helpers, and subclasses check this mode to
        /// decide whether they may show dialogs.
        /// </summary>
        public CredentialResolveMode CredentialResolveMode { get; set; }

        public CredentialsConnection credentialsConnection { get; protected set; }

        public ConnectionEngine CurrentResolverEngine
        {
            // On the first read with nothing assigned, this falls back to
            // EngineCurrencyManager.CurrentUIEngine and caches it, so later changes to the UI
            // engine do not affect this resolver.
            get => currentEngine ?? (currentEngine = EngineCurrencyManager.CurrentUIEngine);
            set => currentEngine = value;
        }

        public DataPrivateKey DataPrivateKey { get; set; }
        public string Description { get; protected set; }
        public string Domain { get; protected set; }
        public bool IsCertificate { get; protected set; }
        public OTPInfo OTPInfo { get; set; }
        public Guid? PAMAccountID { get; set; }
        public BaseConnectionDataSource PAMDataSource { get; set; }
        public Guid? PAMFolderID { get; set; }

        public string Password
        {
            // Each read converts the stored SecureString back into a string through StringUtils,
            // and each protected set converts the incoming string into a new SecureString.
            get => StringUtils.FromSecureString(password);
            protected set => password = StringUtils.ToSecureString(value);
        }

        public string UPN { get; protected set; }
        public string UserName { get; protected set; }

        public virtual void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
        }

        /// <summary>
        /// Subclasses call this first. It records the engine for CurrentResolverEngine and returns
        /// true whatever the arguments are.
        /// </summary>
        public virtual bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination,
            ConnectionEngine engine, CredentialResolveParameters resolveParameters = null,
            OpenConnectionParameter openConnectionParameters = null)
        {
            CurrentResolverEngine = engine;

            AnalyticsManager.AddCredentialConnectionEvent(credConnection);
            return true;
        }

        /// <summary>
        /// This defaults to false, so a resolver without an override never reports a pending
        /// prompt.
        /// </summary>
        public virtual bool HasPromptForCredentials(Connection connection)
        {
            return false;
        }

        public virtual bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            return false;
        }

        /// <summary>
        /// Only UserName, Password, Domain and Description are copied; UPN, AssociatedEmail,
        /// OTPInfo and the PAM properties are not carried over.
        /// </summary>
        public CredentialInfo ToCredentialInfo()
        {
            CredentialInfo credentialInfo = new CredentialInfo
            {
                UserName = UserName,
                Password = Password,
                Domain = Domain,
                Description = Description
            };

            return credentialInfo;
        }

        /// <summary>
        /// Returns string.Empty for a null owner or for any destination other than Self, VPN,
        /// DataEntry, Gateway and OTP.
        /// </summary>
        protected static string GetCredentialDynamicValue(Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null)
                return string.Empty;

            switch (destination)
            {
                case CredentialRepositoryDestination.Self:
                    return owner.CredentialDynamicValue;

                case CredentialRepositoryDestination.VPN:
                    return owner.VPN.CredentialDynamicValue;

                case CredentialRepositoryDestination.DataEntry:
                    return owner.DataEntry.CredentialDynamicValue;

                // The gateway value is read from the RDP settings rather than from its own
                // sub-object.
                case CredentialRepositoryDestination.Gateway:
                    return owner.RDP.GatewayCredentialDynamicValue;

                case CredentialRepositoryDestination.OTP:
                    return owner.OTP.CredentialDynamicValue;

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Fails unless the data entry includes the Login type. On success it fills UserName,
        /// Domain, Password, AssociatedEmail and UPN, and leaves Description unchanged.
        /// </summary>
        protected bool ResolveDataEntry(Connection defaultCredentials)
        {
            if (!defaultCredentials.DataEntry.HasType(DataEntryConnectionType.Login))
                return false;

            UserName = defaultCredentials.DataEntry.UserName;
            Domain = defaultCredentials.DataEntry.Domain;

            Password = defaultCredentials.DataEntry.Password;

            AssociatedEmail = defaultCredentials.MetaInformation.AssociatedEmail;
            UPN = defaultCredentials.MetaInformation.UPN;
            return true;
        }

        protected void ShowErrorMessage(string message)
        {
            // Only Silent mode suppresses messages; every other mode, including Never, still
            // displays them.
            if (CredentialResolveMode == CredentialResolveMode.Silent)
                return;

            UIService.ShowErrorMessage(message, false);
        }

        protected void ShowMessage(string message)
        {
            if (CredentialResolveMode == CredentialResolveMode.Silent)
                return;

            UIService.ShowMessage(message);
        }

        protected void ShowWarningMessage(string message)
        {
            if (CredentialResolveMode == CredentialResolveMode.Silent)
                return;

            UIService.ShowWarningMessage(message, false);
        }
    }
}
