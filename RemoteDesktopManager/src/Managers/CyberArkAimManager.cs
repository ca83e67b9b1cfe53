/*
 * Fetches an account's username and password from a CyberArk AIM web service by building an
 * Accounts query URL from the given parameters and sending a GET request. If the parameters ask
 * for it, the user is prompted for a reason first. The request uses either a client certificate
 * found in the store by thumbprint or automatic certificate selection. The JSON reply's UserName
 * and Content fields become a CyberArkAimPassword. Null parameters, a cancelled prompt, a missing
 * certificate or a logged exception all give null, except UserCancelConnectionException, which
 * reaches the caller.
 */
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class CyberArkAimManager
    {
        private const string GET_PASSWORD = "{0}/{1}/api/Accounts?AppID={2}&Safe={3}&Folder={4}&Object={5}{6}";

        public static CyberArkAimPassword GetPassword(CyberArkAimParameter parameters)
        {
            if (parameters == null)
            {
                return null;
            }

            // An empty reason leaves the Reason query parameter out of the URL altogether.
            string reason = string.Empty;

            if (parameters.PromptForReason)
            {
                var prompt = UIService.PromptCyberArkAIMReason();
                reason = prompt.Result;
                // A cancelled prompt returns before any network call is made.
                if (prompt.Canceled)
                {
                    return null;
                }
            }


            // escape special characters
            string fullurl = string.Format(GET_PASSWORD,
                parameters.AimUrl,
                string.IsNullOrEmpty(parameters.ApplicationName) ? $"AIMWebService" : parameters.ApplicationName, // when ApplicationName is null, then we use the default
                parameters.AppID,
                Uri.EscapeDataString(parameters.Safe),
                string.IsNullOrEmpty(parameters.Folder) ? "Root" : Uri.EscapeDataString(parameters.Folder),
                Uri.EscapeDataString(parameters.Object),
                !string.IsNullOrEmpty(reason) ? "&Reason=" + Uri.EscapeDataString(reason) : string.Empty);

            try
            {
                HttpClientHandler clientHandler = new HttpClientHandler();

                // A thumbprint is only used in FromStore mode and only when it is non-empty; every
                // other case falls through to automatic certificate selection.
                if (parameters.CertificateMode == CyberArkAimCertificateMode.FromStore && !string.IsNullOrEmpty(parameters.CertificateThumbprint))
                {
                    clientHandler.ClientCertificateOptions = ClientCertificateOption.Manual;
                    CertificateSecurityProviderConfiguration ecert = new CertificateSecurityProviderConfiguration();
                    ecert.Thumbprint = parameters.CertificateThumbprint;
                    X509Certificate2 certificate = CertificateService.FindCertificate(ecert);
                    if (certificate == null)
                    {
                        LogManager.LogDebug("CyberArkAIM: No matching certificate found.");
                        // Without a matching certificate no request is attempted.
                        return null;
                    }
                    clientHandler.ClientCertificates.Add(certificate);
                }
                else
                {
                    clientHandler.ClientCertificateOptions = ClientCertificateOption.Automatic;
                }

                HttpClient httpClient = new HttpClient(clientHandler);
                // This timeout is the same as the 10000 ms that the caller waits on the task
                // below.
                httpClient.Timeout = TimeSpan.FromSeconds(10);

                CyberArkAimPassword password = null;

                // The blocking .Result calls run inside a thread-pool task, and the captured
                // password variable is the only way the result gets out of it.
                Task.Run(() =>
                {
                    HttpResponseMessage httpResponse = null;
                    try
                    {
                        httpResponse = httpClient.GetAsync(fullurl).Result;

                        if (httpResponse.StatusCode != System.Net.HttpStatusCode.OK)
                        {
                            // A non-OK status is only logged; the body is still read and parsed
                            // below.
                            LogManager.LogDebug("CyberArkAIM: StatusCode not OK.");
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex);
                    }

                    if (httpResponse == null)
                    {
                        return;
                    }

                    Stream streamResponse = httpResponse.Content.ReadAsStreamAsync().Result;
                    if (streamResponse == null)
                    {
                        LogManager.LogDebug("CyberArkAIM: Empty stream.");
                    }

                    using (StreamReader reader = new StreamReader(streamResponse))
                    {
                        // The reply must be a JSON object with UserName and Content properties.
                        var joBin = JObject.Parse(reader.ReadToEnd());
                        password = new CyberArkAimPassword();
                        password.Username = joBin["UserName"].Value<string>();
                        password.Password = joBin["Content"].Value<string>();
                    }

                }).Wait(10000);

                // This stays null unless the task assigned it before the wait ended.
                return password;
            }
            catch (Exception ex) when ( !(ex is UserCancelConnectionException))
            {
                // Only exceptions raised inside the try are logged and turned into null; the
                // filter lets UserCancelConnectionException propagate.
                LogManager.LogDebug(ex);
            }

            return null;
        }
    }
}
