using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A protected value that points at another entry could not be resolved from the server.</summary>
    public class RDMSResolveException : Exception
    {
        public RDMSResolveException(string message) : base(message)
        {
        }
    }
}
