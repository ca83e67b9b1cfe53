using System;

namespace Daldevel.RemoteDesktopManager.Business.LucidAuthentication
{
    /// <summary>
    /// The account service's endpoints could not be discovered (timeout or error); the message tells why.
    /// </summary>
    public class EndpointsException : Exception
    {
        public EndpointsException(string message) : base(message)
        {
        }
    }
}
