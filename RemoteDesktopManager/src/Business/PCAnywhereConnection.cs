/*
 * Stores the file name and host of a remote-control connection; the constructor sets nothing, so
 * both strings start null, and Clone returns a MemberwiseClone copy.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class PCAnywhereConnection : BaseConnection
    {
        public PCAnywhereConnection()
        {

        }

        public string FileName { get; set; }

        public string Host { get; set; }

        public PCAnywhereConnection Clone()
        {
            var ret = MemberwiseClone() as PCAnywhereConnection;
            return ret;
        }
    }
}
