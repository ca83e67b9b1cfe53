using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The server could not be reached: the caller may switch the data source to its offline cache.
    /// </summary>
    public class TryGoOfflineException : Exception
    {
        public TryGoOfflineException()
        {
        }

        public TryGoOfflineException(string message) : base(message)
        {
        }

        public TryGoOfflineException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
