/*
 * Resolves credentials by delegating to the user's personal credentials entry, created through
 * TemplateService. A note entry is read with ResolveDataEntry; any other entry is resolved by the
 * resolver that CredentialTypeManager returns for it. The values then come either from in-memory
 * fields set up with that resolver or are copied from the resolver itself.
 */
using Daldevel.RemoteDesktopManager.Managers;
using System.Linq;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialMyPersonalCredentialResolver : CredentialResolver
    {
        public CredentialMyPersonalCredentialResolver(CredentialsConnection credentialsConnection)
            : base(credentialsConnection, CredentialResolveMode.All)
        { }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null,
            OpenConnectionParameter openConnectionParameters = null)
        {
            // A null entry returns true with nothing set, so resolution counts as successful
            // without credentials.
            Connection personalCred = TemplateService.CreateMyPersonalCredentials(true);
            if (personalCred == null) // user probably aborted choice in UI
                return true;

            if (personalCred.ConnectionType == ConnectionType.NoteDataEntry)
            {
                return this.ResolveDataEntry(personalCred);
            }

            // The inner resolver is obtained before the in-memory check because
            // SetupInMemoryFields needs it, and the current mode is passed along.
            CredentialResolver resolver = CredentialTypeManager.ResolveCredentials(personalCred, owner, destination, CredentialResolveMode, true, resolveParameters);

            if (personalCred.Credentials.KeepMyPersonalCredentialInMemory)
            {
                // OnlyDynamic mode cannot set up in-memory fields, so it returns false.
                if (CredentialResolveMode == CredentialResolveMode.OnlyDynamic)
                    return false;

                // A failed setup is treated as a user cancel. Only the username, domain and
                // password are then read, from fixed field ids; OTP, PAM data and permission flags
                // are not set on this path.
                if (!InMemoryFieldManager.SetupInMemoryFields(credConnection, resolver))
                    throw new UserCancelConnectionException();

                UserName = InMemoryFieldManager.GetInMemoryFieldValue("F57DBE6B-3A29-4702-B366-FE54C47D0F9E");
                Domain = InMemoryFieldManager.GetInMemoryFieldValue("2A0454C6-7126-4EA2-AEC2-386515357C6E");
                Password = InMemoryFieldManager.GetInMemoryFieldValue("96827B82-93F5-409D-8A6B-67774F8D6060");
                return true;
            }

            // Without in-memory storage, a missing inner resolver means failure.
            if (resolver == null)
                return false;

            // Identity values, PAM identifiers and permission flags are copied as they are, while
            // OTP data is copied only when it is not empty.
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
            // A null entry is reported as prompting; otherwise the answer comes from the personal
            // entry's own settings.
            Connection personalCred = TemplateService.CreateMyPersonalCredentials(true);
            if (personalCred == null) // user probably aborted choice in UI
                return true;

            return ConnectionTypeService.GetHostHasPromptForCredentials(personalCred);
        }
    }
}
