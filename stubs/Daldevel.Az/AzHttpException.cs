// Stand-in for Daldevel.Az (the maker's Azure library, not published): the error an Azure REST call gives
// back, with its HTTP status and the resource it was about.
using System;
using System.Net;

namespace Daldevel.Az;

public class AzHttpException : Exception
{
    public AzHttpException(HttpStatusCode code, string resourceID, string message)
        : base(message)
    {
        Code = code;
        ResourceID = resourceID;
    }

    public HttpStatusCode Code { get; }

    /// <summary>The Azure resource the failed call was about; null when unknown.</summary>
    public string ResourceID { get; }
}
