using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Thrown when the user cancels what an action waits for (a prompt, a credential, a check-out): the callers
    /// stop the action without reporting an error.
    /// </summary>
    public class UserCancelConnectionException : Exception
    {
        public UserCancelConnectionException()
        {
        }

        public UserCancelConnectionException(string message) : base(message)
        {
        }

        public UserCancelConnectionException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>The cancellation reported by an inner operation, with its message.</summary>
        public UserCancelConnectionException(Exception innerException) : base(innerException?.Message, innerException)
        {
        }
    }
}
