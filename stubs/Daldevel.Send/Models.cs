// Stand-in for the maker's Send client (not to be had): the data its calls take and give.
using System;

namespace Daldevel.Send.Dotnet
{
    /// <summary>A user of the service, and the public key payloads for them are encrypted with.</summary>
    public class Recipient
    {
        public string Email { get; set; }

        public string PublicKey { get; set; }
    }

    /// <summary>What the recipient may do with a payload.</summary>
    public class PayloadOptions
    {
        public bool CanDeleteNow { get; set; }
    }

    /// <summary>A posted payload: its identifier and the link that opens it.</summary>
    public class PayloadResult
    {
        public string Id { get; set; }

        public string Url { get; set; }
    }

    /// <summary>A named field of a payload sent as a form.</summary>
    public class FormField
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>The service refused a call: its HTTP status and message.</summary>
    public class ApiException : Exception
    {
        public ApiException(int statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
            Response = message;
        }

        /// <summary>The body the service answered with.</summary>
        public string Response { get; }

        public int StatusCode { get; }
    }
}
