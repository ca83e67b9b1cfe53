/*
 * Checks YubiKey one-time passwords against the Yubico validation service through YubicoClient,
 * using the client id and API key held in constants. Validate first checks that the OTP begins
 * with the expected key serial and that the internet is reachable, then calls ValidateKey, which
 * returns true only for an Ok response and otherwise logs a silent error describing the status,
 * elapsed time or validation exception.
 */
using System;
using System.Diagnostics;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class YubikeyManager
    {
        private const string CLIENT_ID = "YOUR_CLIENT_ID";
        private const string KEY = "YOUR_API_KEY";

        /// <summary>
        /// Extract Yubikey Serial from otp
        /// </summary>
        /// <param name="yubikey">key serial followed by the 32 character otp part</param>
        public static string ExtractSerial(string yubikey)
        {
            try
            {
                // The serial is everything before the last 32 characters, so a 44-character OTP
                // gives its first 12 characters; an input shorter than 32 characters throws out of
                // range and yields an empty string.
                return yubikey.Substring(0, yubikey.Length - 32);
            }
            catch (ArgumentOutOfRangeException)
            {
                return string.Empty;
            }
        }

        public static bool Validate(string keySerial, string otp)
        {
            // A serial mismatch or no internet connection returns false without contacting the
            // service or logging anything.
            if (!otp.StartsWith(keySerial))
            {
                return false;
            }

            if (!Kernel.ApplicationService.IsInternetConnected)
            {
                return false;
            }

            return ValidateKey(otp);
        }

        public static bool ValidateKey(string otp)
        {
            var client = new YubicoClient(CLIENT_ID);

            if (!string.IsNullOrEmpty(KEY))
            {
                client.SetApiKey(KEY);
            }

            var sb = new StringBuilder();
            try
            {
                // Times only the Verify call so the failure log can report its duration in
                // milliseconds.
                var stopWatch = Stopwatch.StartNew();
                var response = client.Verify(otp);
                stopWatch.Stop();
                if (response != null)
                {
                    if (response.Status == YubicoResponseStatus.Ok)
                    {
                        return true;
                    }
                    else
                    {
                        sb
                            .Append(MsgResources.YubikeyAuthenticationStatus + Environment.NewLine)
                            .Append(String.Format(MsgResources.TimeElapsedXMs + Environment.NewLine, stopWatch.ElapsedMilliseconds));

                        string status = string.Empty;

                        // The signature, nonce and OTP mismatch statuses get their own localized
                        // messages; any other status is logged by its enum name.
                        switch (response.Status)
                        {
                            case YubicoResponseStatus.YubikeyServerSignatureDidNotMatchOurKey:
                                status = MsgResources.YubikeyServerSignatureDidNotMatchOurKey;
                                break;
                            case YubicoResponseStatus.YubikeyNonceInREquestAndResponseDoesNotMatchManInTheMiddle:
                                status = MsgResources.YubikeyNonceInREquestAndResponseDoesNotMatchManInTheMiddle;
                                break;
                            case YubicoResponseStatus.YubikeyOtpInRequestAndResponseDoesNotMatchManInTheMiddle:
                                status = MsgResources.YubikeyOtpInRequestAndResponseDoesNotMatchManInTheMiddle;
                                break;
                            default:
                                status = response.Status.ToString();
                                break;

                        }

                        sb.Append(String.Format(MsgResources.StatusX + Environment.NewLine, status));
                    }

                }
                else
                {
                    sb.Append(MsgResources.YubikeyAuthenticationErrorNullResultReturnedErrorInCall);
                }
            }
            catch (YubicoValidationFailure ex)
            {
                // Only YubicoValidationFailure is caught here; its message is logged and the
                // method returns false, while other exceptions propagate to the caller.
                sb.Append(String.Format(MsgResources.YubicoValidationErrorFailureInValidation, ex.Message));
            }

            // Reached for every outcome other than Ok, so each failed validation leaves one log
            // entry.
            Kernel.LogService.LogSilentError(sb.ToString());

            return false;
        }
    }
}
