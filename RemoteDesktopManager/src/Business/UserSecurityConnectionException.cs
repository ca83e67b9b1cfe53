using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Thrown when opening a data source or an entry fails the user's security check (wrong
    /// credentials, a refused second factor); the message says why.
    /// </summary>
    public class UserSecurityConnectionException : Exception
    {
        public UserSecurityConnectionException(string message) : base(message)
        {
        }
    }
}
