/*
 * Resolves a plain stored credential entry by copying its user name, domain, email and UPN onto
 * the resolver, along with one-time code settings when a key is set. The password comes either
 * from the entry or from a login dialog. The dialog is shown only for prompt-enabled entries in
 * list-resolving mode that have an owner and any destination other than PasswordExtende.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialDefaultResolver : CredentialResolver
    {
        public CredentialDefaultResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.ResolveCredentialsList) { }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, Managers.ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            base.Execute(credConnection, owner, destination, engine, resolveParameters);

            var credentials = credConnection.Credentials;
            UserName = credentials.UserName;
            Domain = credentials.Domain;
            AssociatedEmail = credConnection.MetaInformation.AssociatedEmail;
            UPN = credConnection.MetaInformation.UPN;


            // OTPInfo is built only when the entry has a key, and the other OTP fields are copied
            // along with it.
            if (!string.IsNullOrEmpty(credentials.OTPKey))
            {
                OTPInfo = new OTPInfo
                {
                    Key = credentials.OTPKey,
                    CodeSize = credentials.OTPCodeSize,
                    HashAlgorithm = credentials.OTPHashAlgorithm,
                    QRCodeAccountName = credentials.OTPQRCodeAccountName,
                    QRCodeApplicationName = credentials.OTPQRCodeApplicationName,
                    TimeStep = credentials.OTPTimeStep
                };
            }

            var hasResolve = false;

            // If the prompt is cancelled, hasResolve stays false and this call sets no Password,
            // while UserName and Domain keep the entry's values.
            if (credentials.PromptForPassword && destination != CredentialRepositoryDestination.PasswordExtende && owner != null && CredentialResolveMode == CredentialResolveMode.ResolveCredentialsList)
            {
                var userLoginResult = Kernel.UIService.ShowUserLogin(UserName, Domain, string.Empty);

                if (!(userLoginResult.Cancel))
                {
                    UserName = userLoginResult.UserName;
                    Domain = userLoginResult.Domain;
                    Password = userLoginResult.Password;
                    hasResolve = true;
                }
            }
            else
            {
                Password = credentials.Password;
                hasResolve = true;
            }

            return hasResolve;
        }
    }
}
