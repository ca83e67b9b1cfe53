/*
 * Asks a web server at a fixed base address for its server information and turns the reply into a
 * WebServerInfo. GetServerInfo sends a POST to "getserverinfo" under the base address, reads the
 * whole body as text and deserializes it only when it is XML. A missing stream, a non-OK status or
 * a non-XML body gives null. Any exception is caught and returned inside a WebServerInfo marked
 * Failed instead of being thrown.
 */
using System;
using System.IO;
using System.Net;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMSClient
    {
        private const string _textXmlContentType = "text/xml";
        private readonly string _baseAddress;

        public RDMSClient(string baseAddress)
        {
            // Trailing slashes are trimmed so the format in GetServerInfo adds exactly one, e.g. a
            // base of "srv/" gives "srv/getserverinfo".
            baseAddress = baseAddress.TrimEnd('/');
            _baseAddress = baseAddress;
        }

        public WebServerInfo GetServerInfo()
        {

            string url = string.Format("{0}/{1}", _baseAddress, "getserverinfo");
            // The helper takes the HTTP verb as a parameter, and this call uses POST.
            var request = CreateGetWebRequest(url, "POST");

            try
            {
                using (var response = (HttpWebResponse) request.GetResponse())
                {
                    var respStream = response.GetResponseStream();

                    if (respStream == null || response.StatusCode != HttpStatusCode.OK)
                        return null;

                    string content = ReadStreamToEnd(respStream);
                    if (SerializationManager.IsXml(content))
                        return Daldevel.RemoteDesktopManager.Managers.SerializationManager.LoadObjectFromString<WebServerInfo>(content, false);
                }
            } catch (Exception ex)
            {
                // Network errors and WebExceptions thrown by GetResponse for error statuses land
                // here, so callers must check Failed rather than null to tell a failure apart from
                // an empty answer.
                return new WebServerInfo()
                {
                    Failed = true,
                    Exception = ex
                };
            }

            return null;

            
        }

        private static string ReadStreamToEnd(Stream responseStream)
        {
            if (responseStream == null)
                return null;

            // Disposing the reader also closes the response stream it wraps.
            using (var sr = new StreamReader(responseStream))
            {
                return sr.ReadToEnd();
            }
        }

        private HttpWebRequest CreateGetWebRequest(string url, string method)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.ContentType = _textXmlContentType;
            request.Method = method;
            // DefaultCredentials lets the request authenticate as the current Windows user when
            // the server asks for it.
            request.Credentials = CredentialCache.DefaultCredentials;

            return request;
        }
    }
}
