/*
 * Exception whose two constructors each pass straight to Exception's matching constructor.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMSLoginException : Exception
    {
        public RDMSLoginException() : base()
        { }
        public RDMSLoginException(string message) : base(message)
        { }
    }
}
