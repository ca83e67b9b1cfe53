// Stand-in for Duo's Auth API client (the sign-in service is outside code and is not rebuilt). It signs and
// sends nothing: no Duo server can be reached from here, so every call reports the service as unavailable,
// and DuoManager takes its failure branch. Nothing ever answers success.
using System.Collections.Generic;
using System.Net;

public class DuoApi
{
    /// <summary>
    /// The integration key, secret key and API host name of the Duo application; unused, since no call is sent.
    /// </summary>
    public DuoApi(string integrationKey, string secretKey, string host)
    {
    }

    /// <summary>
    /// Calls the Auth API at the path with the parameters: here always ServiceUnavailable and an empty reply.
    /// </summary>
    public string ApiCall(string method, string path, Dictionary<string, string> parameters, int timeout, out HttpStatusCode statusCode)
    {
        statusCode = HttpStatusCode.ServiceUnavailable;
        return string.Empty;
    }
}
