/*
 * Turns Secret Server failures into messages and result codes for the user. The exception helpers
 * log silently and then sort the exception by a substring of its message: an SSL/TLS channel
 * failure, "Unauthorized", or anything else. GetSecretServerExceptionMessage returns the text,
 * while HandleSecretServerException displays it and returns a SecretServerResult. ValidateResult
 * maps a response's error strings to a result code, and GetSecurityCode asks the user for a
 * one-time code.
 */
using System;
using System.Linq;
using Core;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer
{
    public static class SecretServerBusinessLogic
    {
        public static string GetSecretServerExceptionMessage(Exception exception)
        {
            LogManager.LogSilentError(exception, true);

            // The match is a case-sensitive substring test. The TLS check runs first, so a message
            // containing both phrases yields the SSL message.
            if (exception.Message.Contains("The request was aborted: Could not create SSL/TLS secure channel"))
            {
                return MsgResources.TheServiceUrlProvidedForYourSecretServerIsInvalid;
            }
            else if (exception.Message.Contains("Unauthorized"))
            {
                return MsgResources.SecretServerUnauthorizedException;
            }
            else
            {
                // For example, an exception whose message is "Timeout" yields the error resource
                // followed by ": Timeout".
                return MsgResources.SecretServerReturnedAnError + ": " + exception.Message;
            }
        }

        /// <summary>
        /// Returns false with an empty key when the dialog is canceled or left blank; otherwise
        /// returns true with the entered passphrase as the key.
        /// </summary>
        public static bool GetSecurityCode(out string key)
        {
            Core.ISharePasswordResult result = UIService.ShowGoogleAuthenticatorLogin(UIResources.lblSecretServer);

            if (result.Canceled || string.IsNullOrEmpty(result.Passphrase))
            {
                key = string.Empty;
                return false;
            }

            key = result.Passphrase;
            return true;
        }

        public static SecretServerResult HandleSecretServerException(Exception exception)
        {
            LogManager.LogSilentError(exception, true);

            if (exception.Message.Contains("The request was aborted: Could not create SSL/TLS secure channel"))
            {
                UIService.ShowErrorMessage(MsgResources.TheServiceUrlProvidedForYourSecretServerIsInvalid, false);

                return SecretServerResult.ErrorCanNotCreateSSL;
            }
            else if (exception.Message.Contains("Unauthorized"))
            {
                UIService.ShowErrorMessage(MsgResources.SecretServerUnauthorizedException, false);

                return SecretServerResult.ErrorUnauthorized;
            }
            else
            {
                UIService.ShowErrorMessage(MsgResources.SecretServerReturnedAnError, exception.Message, false);

                return SecretServerResult.Error;
            }
        }

        public static SecretServerResult ValidateResult(string[] errors, string logSource)
        {
            // An empty array means success, and errors must not be null because Length is read
            // directly.
            if (errors.Length == 0)
            {
                return SecretServerResult.Success;
            }

            foreach (string resultError in errors)
            {
                LogManager.LogInfo(string.Format("{0} / {1}", logSource, resultError));

                // Lowercasing lets "Login Failed" match, and the first recognized error decides
                // the result. For example, ["Timeout", "Folder not found"] logs both entries and
                // returns ErrorFolderNotFound, while a list with no recognized entry falls through
                // to Error.
                switch (resultError.ToLower())
                {
                    case "login failed":
                        // Only a login failure shows a dialog; the two folder cases return without
                        // telling the user.
                        ShowErrorMessage(MsgResources.LoginFailed, resultError);
                        return SecretServerResult.ErrorUnauthorized;

                    case "folder not found":
                        return SecretServerResult.ErrorFolderNotFound;

                    case "folder secret not shared":
                        return SecretServerResult.ErrorFolderIsNotShared;
                }
            }

            return SecretServerResult.Error;
        }

        static void ShowErrorMessage(string message, string messageLog)
        {
            UIService.ShowErrorMessage(message, messageLog, false);
        }
    }
}
