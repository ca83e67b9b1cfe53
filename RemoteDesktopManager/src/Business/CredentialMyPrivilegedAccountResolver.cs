/*
 * Resolves credentials by delegating to the user's privileged account entry, created through
 * TemplateService. A note entry is read with ResolveDataEntry; any other entry is resolved by the
 * resolver that CredentialTypeManager returns for it. The values then come from in-memory fields
 * set up with that resolver or are copied from it. The prompt check builds the entry through
 * TemplateManager instead.
 */
using Daldevel.RemoteDesktopManager.Managers;
using System.Linq;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialMyPrivilegedAccountResolver : CredentialResolver
    {
        public CredentialMyPrivilegedAccountResolver(CredentialsConnection credentialsConnection)
            : base(credentialsConnection, CredentialResolveMode.All)
        { }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null,
            OpenConnectionParameter openConnectionParameters = null)
        {
            // A null entry returns true with nothing set.
            Connection personalCred = TemplateService.CreateMyPrivilegedAccount(true);
            if (personalCred == null) // user probably aborted choice in UI
                return true;

            if (personalCred.ConnectionType == ConnectionType.NoteDataEntry)
            {
                return this.ResolveDataEntry(personalCred);
            }

            // The inner resolver is needed by the in-memory setup below, so it is resolved first,
            // in the current mode.
            CredentialResolver resolver = CredentialTypeManager.ResolveCredentials(personalCred, owner, destination, CredentialResolveMode, true, resolveParameters);

            if (personalCred.Credentials.KeepMyPersonalCredentialInMemory)
            {
                // OnlyDynamic mode returns false before any in-memory setup.
                if (CredentialResolveMode == CredentialResolveMode.OnlyDynamic)
                    return false;

                // A failed setup is treated as a cancel. The three values are read from fixed
                // field ids, and no OTP, PAM or permission values are set on this path.
                if (!InMemoryFieldManager.SetupInMemoryFields(credConnection, resolver))
                    throw new UserCancelConnectionException();

                UserName = InMemoryFieldManager.GetInMemoryFieldValue("533AEDDE-EC69-4D5C-89C3-C7D39771C571");
                Domain = InMemoryFieldManager.GetInMemoryFieldValue("9ACF2264-2E85-495B-84CB-7224F662AA87");
                Password = InMemoryFieldManager.GetInMemoryFieldValue("EC9474F7-8FDE-40F3-B0A9-EE90E7353267");
                return true;
            }

            // A missing inner resolver outside in-memory mode means failure.
            if (resolver == null)
                return false;

            // All values are copied from the inner resolver; OTP only when not empty.
            UserName = resolver.UserName;
            Domain = resolver.Domain;
            Password = resolver.Password;
            AssociatedEmail = resolver.AssociatedEmail;
            UPN = resolver.UPN;
            if (resolver.OTPInfo?.IsEmpty() == false)
            {
                OTPInfo = resolver.OTPInfo;
            }
            PAMAccountID = resolver.PAMAccountID;
            PAMFolderID = resolver.PAMFolderID;
            PAMDataSource = resolver.PAMDataSource;
            CanUseInsecure = resolver.CanUseInsecure;
            CanViewPassword = resolver.CanViewPassword;
            CanUsePassword = resolver.CanUsePassword;
            return true;
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // This entry is built with false, unlike the true passed in Execute; a null result is
            // reported as prompting.
            Connection personalCred = TemplateManager.CreateMyPrivilegedAccount(false);
            if (personalCred == null) // user probably aborted choice in UI
                return true;
            
            return ConnectionTypeManager.GetHostHasPromptForCredentials(personalCred);
        }

    }
}
