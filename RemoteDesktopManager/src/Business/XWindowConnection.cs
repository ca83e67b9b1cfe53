/*
 * Holds a file name on top of the base connection settings and copies itself with a shallow
 * member-wise clone.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class XWindowConnection : BaseConnection
    {
        public XWindowConnection()
        {
        }

        public string FileName { get; set; }

        public XWindowConnection Clone()
        {
            var connection = MemberwiseClone() as XWindowConnection;
            return connection;
        }
    }
}
