/*
 * Resolves a credential whose password is a one-time code: after the base resolver runs, a code is
 * generated from the credential connection and becomes the password, and any non-empty OTP details
 * are kept beside it. Errors are shown to the user as a generic message, logged, and turned into
 * false.
 */
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using PasswordManagerAccess.OnePassword;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialOTPResolver : CredentialResolver
    {
        /// <summary>
        /// The resolver starts in LoginPrompt mode, and Execute only does work while the mode is
        /// not Manual.
        /// </summary>
        public CredentialOTPResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.LoginPrompt)
        {
        }


        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            try
            {
                // In Manual mode no code is generated, and false tells the caller that no
                // credential was resolved.
                if (CredentialResolveMode == CredentialResolveMode.Manual)
                {
                    return false;
                }

                base.Execute(credConnection, owner, destination, engine, resolveParameters);

                var otpResult = OtpHelper.Generate(credConnection);
                Password = otpResult.Code;
                // OTPInfo is only overwritten when the result carries non-empty details, so a null
                // or empty value leaves any earlier OTPInfo in place.
                if(otpResult.OTPInfo?.IsEmpty() == false)
                    OTPInfo = otpResult.OTPInfo;

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the base call, ends here, so the caller only
                // ever sees false.
                ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return false;
            }
        }
    }
}
