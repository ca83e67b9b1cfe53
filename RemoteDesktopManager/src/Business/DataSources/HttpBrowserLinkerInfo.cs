/*
 * Property bag that groups an identifier, a realm, a string key and a byte-array key, with no
 * logic.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{    
    public class HttpBrowserLinkerInfo
    {
        public string AesKey { get; set; }

        public Guid Id { get; set; }

        public byte[] Key { get; set; }

        public string Realm { get; set; }
    }
}
