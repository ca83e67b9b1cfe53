/*
 * Extension that tells whether an exception is a WebException protocol error whose HTTP response
 * carries the given status code.
 */
using System;
using System.Net;

namespace Daldevel.RemoteDesktopManager
{
    public static class Extensions
    {
        public static bool IsHttpStatusCode(this Exception ex, HttpStatusCode statusCode)
        {
            var wex = ex as WebException;
            return wex != null
                && wex.Status == WebExceptionStatus.ProtocolError
                && (wex.Response as HttpWebResponse)?.StatusCode == statusCode;
        }
    }
}
