/*
 * Wraps the Duo authentication API v2 behind static methods that return typed response objects
 * carrying a DuoStatus instead of raw HTTP results. SetSettings must run first, because it builds
 * the single shared client that every call goes through. Each public method builds a parameter
 * dictionary and sends it through CallApiV2. CallApiV2 returns an object holding only an HTTP
 * status on failure, or the JSON reply deserialized into that type on success. The caller then
 * sets Status and converts the reply's text fields, such as result and status codes, into enums,
 * mapping unknown values to the deny or invalid case.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Security.Authentication;
using System.Text;


namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class DuoManager
    {
        private const string AUTH_API_V2_NAME_SPACE = "/auth/v2/";

        /// <summary>
        /// Shared client used by every request; it stays null until SetSettings succeeds, and it is
        /// replaced whenever SetSettings is called again with valid values.
        /// </summary>
        private static DuoApi _duoApi;


        public static DuoAuthenticationResponse AuthenticationByPasscode(string username, string passcode, string publicIPAddress, bool async)
        {
            // Passes null as the device, since the passcode factor sends a passcode in place of a
            // device.
            return Authentication(username, DuoAuthenticatorFactor.Passcode, null, passcode, publicIPAddress, async);
        }

        public static DuoAuthenticationResponse AuthenticationByPhone(string username, string deviceID, string publicIPAddress, bool async)
        {
            // The five-argument overload supplies a null passcode, so only the device ID is sent
            // for the phone factor.
            return Authentication(username, DuoAuthenticatorFactor.Phone, deviceID, publicIPAddress, async);
        }

        public static DuoAuthenticationResponse AuthenticationByPush(string username, string deviceID, string publicIPAddress, bool async)
        {
            return Authentication(username, DuoAuthenticatorFactor.Push, deviceID, publicIPAddress, async);
        }

        public static DuoAuthenticationResponse AuthenticationBySms(string username, string deviceID, string publicIPAddress, bool async)
        {
            return Authentication(username, DuoAuthenticatorFactor.Sms, deviceID, publicIPAddress, async);
        }

        /// <summary>
        /// Polls a transaction started with async set to true, sending its ID as "txid".
        /// </summary>
        public static DuoAuthenticationStatusResponse AuthenticationStatus(string textID)
        {
            var jsonResponse = CallApiV2<DuoAuthenticationStatusJson>(HttpMethod.GET, Properties.Resources.DuoAuthenticationStatus, new Dictionary<string, string>()
            {
                ["txid"] = textID
            });

            var jsonResult = jsonResponse;

            // A non-OK status covers both an HTTP error and a missing client, which CallApiV2
            // reports as BadRequest.
            if (jsonResult.HttpStatusCode == HttpStatusCode.OK)
            {
                jsonResult.Response.Status = DuoStatus.OK;

                // Unknown result strings fall back to Deny, so an unexpected reply never reads as
                // Allow.
                switch (jsonResult.Response.Result)
                {
                    case "deny":
                        jsonResult.Response.AuthenticationStatusResult = DuoAuthenticationStatus.Deny;
                        break;
                    case "allow":
                        jsonResult.Response.AuthenticationStatusResult = DuoAuthenticationStatus.Allow;
                        break;
                    case "waiting":
                        jsonResult.Response.AuthenticationStatusResult = DuoAuthenticationStatus.Waiting;
                        break;
                    default:
                        jsonResult.Response.AuthenticationStatusResult = DuoAuthenticationStatus.Deny;
                        break;
                }

                // The status text is mapped separately from the result; for example "failed"
                // becomes PushFailed, and any unlisted value becomes Deny.
                switch (jsonResult.Response.StatusAttempt)
                {
                    case "calling":
                        jsonResult.Response.AuthenticationStatusAttempt = DuoAuthenticationStatusAttempt.Calling;
                        break;
                    case "answered":
                        jsonResult.Response.AuthenticationStatusAttempt = DuoAuthenticationStatusAttempt.Answered;
                        break;
                    case "pushed":
                        jsonResult.Response.AuthenticationStatusAttempt = DuoAuthenticationStatusAttempt.Pushed;
                        break;
                    case "failed":
                        jsonResult.Response.AuthenticationStatusAttempt = DuoAuthenticationStatusAttempt.PushFailed;
                        break;
                    case "timeout":
                        jsonResult.Response.AuthenticationStatusAttempt = DuoAuthenticationStatusAttempt.Timeout;
                        break;
                    case "fraud":
                        jsonResult.Response.AuthenticationStatusAttempt = DuoAuthenticationStatusAttempt.Fraud;
                        break;
                    case "allow":
                        jsonResult.Response.AuthenticationStatusAttempt = DuoAuthenticationStatusAttempt.Allow;
                        break;
                    case "bypass":
                        jsonResult.Response.AuthenticationStatusAttempt = DuoAuthenticationStatusAttempt.Bypass;
                        break;
                    case "deny":
                        jsonResult.Response.AuthenticationStatusAttempt = DuoAuthenticationStatusAttempt.Deny;
                        break;
                    case "locked_out":
                        jsonResult.Response.AuthenticationStatusAttempt = DuoAuthenticationStatusAttempt.LockedOut;
                        break;
                    case "sent":
                        jsonResult.Response.AuthenticationStatusAttempt = DuoAuthenticationStatusAttempt.Sent;
                        break;
                    default:
                        jsonResult.Response.AuthenticationStatusAttempt = DuoAuthenticationStatusAttempt.Deny;
                        break;
                }
            }
            else
            {
                // No body was parsed on failure, so a fresh response object is created to carry
                // the failure status back to the caller.
                jsonResult.Response = new DuoAuthenticationStatusResponse();
                jsonResult.Response.Status = DuoStatus.InvalidOrMissingParameters;
            }

            return jsonResult.Response;
        }

        /// <summary>
        /// Its failure status points at authorization or date headers, unlike the parameter-error
        /// status used by most other calls.
        /// </summary>
        public static DuoCheckResponse Check()
        {
            var jsonResponse = CallApiV2<DuoCheckJson>(HttpMethod.GET, Properties.Resources.DuoCheck);

            var jsonResult = jsonResponse;

            if (jsonResult.HttpStatusCode == HttpStatusCode.OK)
            {
                jsonResult.Response.Status = DuoStatus.OK;
            }
            else
            {
                jsonResult.Response = new DuoCheckResponse();
                jsonResult.Response.Status = DuoStatus.AuthorizationAndOrDateHeadersWereMissingOrInvalid;
            }

            return jsonResult.Response;
        }

        /// <summary>
        /// Any non-OK reply is reported as invalid parameters or an already existing username; the
        /// two cases are not told apart here.
        /// </summary>
        public static DuoEnrollResponse Enroll(string userName)
        {
            var jsonResponse = CallApiV2<DuoEnrollJson>(HttpMethod.POST, Properties.Resources.DuoEnroll, new Dictionary<string, string>()
            {
                ["username"] = userName
            });

            var jsonResult = jsonResponse;

            if (jsonResult.HttpStatusCode == HttpStatusCode.OK)
            {
                jsonResult.Response.Status = DuoStatus.OK;
            }
            else
            {
                jsonResult.Response = new DuoEnrollResponse();
                jsonResult.Response.Status = DuoStatus.InvalidOrMissingParametersOrUsernameAlreadyExists;
            }

            return jsonResult.Response;
        }

        public static DuoEnrollStatusResponse EnrollStatus(string userID, string activationCode)
        {
            // Sends the user ID and activation code; the reply's Response is a plain string here,
            // not an object.
            var jsonResponse = CallApiV2<DuoEnrollStatusJson>(HttpMethod.POST, Properties.Resources.DuoEnrollStatus, new Dictionary<string, string>()
            {
                ["user_id"] = userID,
                ["activation_code"] = activationCode
            });

            var jsonResult = jsonResponse;
            // The enroll status is built in a new object, because the deserialized Response is
            // only the status text.
            DuoEnrollStatusResponse duoEnrollStatusResponse = new DuoEnrollStatusResponse();

            if (jsonResult.HttpStatusCode == HttpStatusCode.OK)
            {
                duoEnrollStatusResponse.Status = DuoStatus.OK;

                // For example "waiting" becomes Waiting, while any unlisted text becomes Invalid.
                switch (jsonResult.Response)
                {
                    case "success":
                        duoEnrollStatusResponse.EnrollStatusType = DuoEnrollStatus.Success;
                        break;
                    case "invalid":
                        duoEnrollStatusResponse.EnrollStatusType = DuoEnrollStatus.Invalid;
                        break;
                    case "waiting":
                        duoEnrollStatusResponse.EnrollStatusType = DuoEnrollStatus.Waiting;
                        break;
                    default:
                        duoEnrollStatusResponse.EnrollStatusType = DuoEnrollStatus.Invalid;
                        break;
                }
            }
            else
            {
                duoEnrollStatusResponse.Status = DuoStatus.InvalidOrMissingParameters;
                // Failure also sets Invalid, so callers checking only EnrollStatusType never see
                // Success after an error.
                duoEnrollStatusResponse.EnrollStatusType = DuoEnrollStatus.Invalid;
            }

            return duoEnrollStatusResponse;
        }

        public static DuoPingResponse Ping()
        {
            var jsonResponse = CallApiV2<DuoPingJson>(HttpMethod.GET, Properties.Resources.DuoPing);

            var jsonResult = jsonResponse;

            if (jsonResult.HttpStatusCode == HttpStatusCode.OK)
            {
                jsonResult.Response.Status = DuoStatus.OK;
            }
            else
            {
                jsonResult.Response = new DuoPingResponse();
                // Ping reports a generic Error on failure instead of a parameter status.
                jsonResult.Response.Status = DuoStatus.Error;
            }

            return jsonResult.Response;
        }

        public static PreauthResponse Preauthentication(string username, string publicIPAddress, string trustedDeviceToken)
        {
            // The username, IP address and trusted device token are all sent, even when one of
            // them is null.
            var jsonResponse = CallApiV2<DuoPreauthJson>(HttpMethod.POST, Properties.Resources.DuoPreAuth, new Dictionary<string, string>()
            {
                ["username"] = username,
                ["ipaddr"] = publicIPAddress,
                ["trusted_device_token"] = trustedDeviceToken
            });

            var jsonResult = jsonResponse;

            if (jsonResult.HttpStatusCode == HttpStatusCode.OK)
            {
                jsonResult.Response.Status = DuoStatus.OK;

                // The result decides the next step: "auth" means a second factor is needed and
                // "enroll" means the user must enroll first; unknown values become Deny.
                switch (jsonResult.Response.Result)
                {
                    case "allow":
                        jsonResult.Response.DuoPreAuthResult = DuoPreAuthResult.Allow;
                        break;
                    case "deny":
                        jsonResult.Response.DuoPreAuthResult = DuoPreAuthResult.Deny;
                        break;
                    case "enroll":
                        jsonResult.Response.DuoPreAuthResult = DuoPreAuthResult.Enroll;
                        break;
                    case "auth":
                        jsonResult.Response.DuoPreAuthResult = DuoPreAuthResult.Auth;
                        break;
                    default:
                        jsonResult.Response.DuoPreAuthResult = DuoPreAuthResult.Deny;
                        break;
                }
            }
            else
            {
                jsonResult.Response = new PreauthResponse();
                jsonResult.Response.Status = DuoStatus.InvalidOrMissingParameters;
            }

            return jsonResult.Response;
        }

        public static InitResult SetSettings(string integrationKey, string secretKey, string apiHostname)
        {
            // All three values are required; if any is null or empty, the error is logged and any
            // client built earlier is kept unchanged.
            if (string.IsNullOrEmpty(integrationKey) || string.IsNullOrEmpty(secretKey) || string.IsNullOrEmpty(apiHostname))
            {
                BusinessManager.LogService.LogError(MsgResources.CannotConfigureDuoManager, MsgResources.InvalidInformations, LogMessageCategory.Default);
                return InitResult.InvalidSettings;
            }

            _duoApi = new DuoApi(integrationKey, secretKey, apiHostname);
            return InitResult.Ok;
        }

        private static DuoAuthenticationResponse Authentication(string username, DuoAuthenticatorFactor factor, string deviceID, string passcode, string publicIPAddress, bool async)
        {
            // Builds the form parameters in a fixed order: username, factor name, then passcode or
            // device, then async and ipaddr.
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("username", username);
            dictionary.Add("factor", GetFactorName(factor));
            // Only the passcode factor sends "passcode"; every other factor sends "device"
            // instead. For example, a push request carries username, factor "push", device, async
            // and ipaddr.
            if (factor == DuoAuthenticatorFactor.Passcode)
            {
                dictionary.Add("passcode", passcode);
            }
            else
            {
                dictionary.Add("device", deviceID);
            }

            // The API receives the flag as "1" or "0"; with "1", the reply is expected to give a
            // transaction ID that AuthenticationStatus can poll.
            dictionary.Add("async", async ? "1" : "0");
            dictionary.Add("ipaddr", publicIPAddress);
            var jsonResponse = CallApiV2<DuoAuthenticationJson>(HttpMethod.POST, Properties.Resources.DuoAuth, dictionary);

            DuoAuthenticationJson jsonResult = jsonResponse;

            if (jsonResult.HttpStatusCode == HttpStatusCode.OK)
            {
                jsonResult.Response.Status = DuoStatus.OK;
            }
            else
            {
                jsonResult.Response = new DuoAuthenticationResponse();
                jsonResult.Response.Status = DuoStatus.InvalidOrMissingParameters;
            }

            return jsonResult.Response;
        }

        /// <summary>
        /// Shared by the phone, push and SMS methods, which have no passcode, so null is passed for
        /// it.
        /// </summary>
        private static DuoAuthenticationResponse Authentication(string username, DuoAuthenticatorFactor factor, string deviceID, string publicIPAddress, bool async)
        {
            return Authentication(username, factor, deviceID, null, publicIPAddress, async);
        }

        /// <summary>
        /// Convenience overload for calls that send no parameters, such as Check and Ping.
        /// </summary>
        private static T CallApiV2<T>(string method, string path) where T : BaseDuoJson, new()
        {
            return CallApiV2<T>(method, path, null);
        }

        private static T CallApiV2<T>(string method, string path, Dictionary<string, string> parameters) where T : BaseDuoJson, new()
        {
            // A null dictionary becomes an empty one, so the client always receives a parameter
            // collection.
            if (parameters == null)
            {
                parameters = new Dictionary<string, string>();
            }

            HttpStatusCode httpStatusCode;
            // Created up front so there is an object to carry the HTTP status when the call fails
            // or cannot be made.
            T json = new T();
            // Without SetSettings, the call is not sent; BadRequest is recorded so that every
            // public method takes its failure path rather than throwing.
            if (_duoApi == null)
            {
                BusinessManager.LogService.LogError(MsgResources.CannotCallDuoApi, MsgResources.DuoManagerIsNotProperlyConfiguredCannotCallDuoAPI, LogMessageCategory.Default);
                json.HttpStatusCode = HttpStatusCode.BadRequest;

                return json;
            }

            // The path from the resources is made absolute by adding a leading slash; the HTTP
            // status comes back through the out parameter.
            string text = _duoApi.ApiCall(method, "/" + path, parameters, 0, out httpStatusCode);
            json.HttpStatusCode = httpStatusCode;

            // On any non-OK status the body is not parsed, and the placeholder object returns with
            // only its status set.
            if (httpStatusCode != HttpStatusCode.OK)
            {
                return json;
            }

            DataContractJsonSerializer dataContractJsonSerializer = new DataContractJsonSerializer(typeof(T));

            // The reply text is turned into bytes as UTF-8 before parsing, so non-ASCII
            // characters in the reply reach the serializer intact.
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
            {
                // ReadObject returns a new instance, so the status set on the placeholder is lost
                // and must be set again on the parsed object.
                json = (T)dataContractJsonSerializer.ReadObject(stream);
                json.HttpStatusCode = httpStatusCode;
            }

            return json;
        }

        /// <summary>
        /// Converts the factor enum to the text the API expects in the "factor" parameter.
        /// </summary>
        private static string GetFactorName(DuoAuthenticatorFactor factor)
        {
            switch (factor)
            {
                case DuoAuthenticatorFactor.Auto:
                    return "auto";
                case DuoAuthenticatorFactor.Passcode:
                    return "passcode";
                case DuoAuthenticatorFactor.Phone:
                    return "phone";
                case DuoAuthenticatorFactor.Push:
                    return "push";
                case DuoAuthenticatorFactor.Sms:
                    return "sms";
                default:
                    // A factor with no case here gets an empty name, which is still sent as the
                    // "factor" parameter.
                    return String.Empty;
            }
        }
    }
}
