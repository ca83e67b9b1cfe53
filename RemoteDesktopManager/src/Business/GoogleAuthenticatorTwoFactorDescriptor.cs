/*
 * Handles the authenticator-app kind of second factor. It sets up a user's key through the UI,
 * fills in TwoFactorInfo for server or data-source mode, and checks a code the user types against
 * a stored key. Application mode takes its key from LockService and its account name from
 * AccountName, while data-source mode takes both from the TwoFactorInfo. A failed check throws a
 * different exception type in each mode.
 */
using System;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class GoogleAuthenticatorTwoFactorDescriptor: BaseTwoFactorDescriptor
    {
        public GoogleAuthenticatorTwoFactorDescriptor()
        {
            this.Name = BusinessResources.TwoFactorAuthenticationType_GoogleAuthenticator;
            this.AuthenticationType = TwoFactorAuthenticationType.GoogleAuthenticator;
        }

        /// <summary>
        /// A non-empty override wins; otherwise the application name is used with its spaces
        /// removed, so "My App" becomes "MyApp".
        /// </summary>
        public static string AccountName => !string.IsNullOrEmpty(OptionService.GoogleAuthenticatorAccountNameOverride) 
            ? OptionService.GoogleAuthenticatorAccountNameOverride
            : ApplicationService.ApplicationName.Replace(" ", string.Empty);


        public override bool SupportDataSourceMode => true;

        public override bool Configure(TwoFactorInfo info)
        {
            if (info == null)
            {
                return false;
            }

            return UIService.ConfigureGoogleAuthenticator(info, CanConfigureLater);
        }

        public override void InitializeDataSourceMode(TwoFactorInfo info)
        {
            info.AuthenticationType = TwoFactorAuthenticationType.GoogleAuthenticator;
        }

        public override void InitializeServerMode(string userInfoID, TwoFactorInfo info)
        {
            // An empty id leaves both info and CanConfigureLater unchanged.
            if (string.IsNullOrEmpty(userInfoID))
            {
                return;
            }

            this.CanConfigureLater = true;
            info.AuthenticationType = TwoFactorAuthenticationType.GoogleAuthenticator;
            // Upper-cased with the invariant culture, so "abc" becomes "ABC" whatever the
            // machine's locale is.
            info.AccountName = userInfoID.ToUpperInvariant();
        }

        public override bool ValidateApplicationMode()
        {
            if (!Validate(LockService.GoogleAuthenticatorKey, AccountName))
            {
                throw new UserSecurityConnectionException(MsgResources.Invalid2FA);
            }

            return true;
        }

        public override bool ValidateDataSourceMode(TwoFactorInfo info)
        {
            if (!Validate(info.Key, info.AccountName))
            {
                throw new UserCancelConnectionException(MsgResources.Invalid2FA);
            }

            return true;
        }

        private static bool Validate(string token, string accountName)
        {
            if (string.IsNullOrEmpty(token))
            {
                return true;
            }

            UIService.MessageShown = true;
            var result = UIService.ShowGoogleAuthenticatorLogin(accountName);

            // A cancelled prompt counts as a failed check, so both validate methods then throw.
            if (result.Canceled)
            {
                return false;
            }

            // Compares the entered code with the stored token. On failure the error is shown here
            // before returning false, and the calling validate method then throws.
            var success = GoogleAuthenticatorManager.IsValid(token, result.Key, 1);
            if (!success)
            {
                UIService.ShowErrorMessage(MsgResources.UnableToValidateYourEmailAuthenticator, false);
            }

            return success;
        }


    }
}
