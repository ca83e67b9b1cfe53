/*
 * An exception type whose only data is the message passed to its base.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.Exceptions
{
    public class RootException : Exception
    {
        public RootException(string message) : base(message)
        {
        }
    }
}
