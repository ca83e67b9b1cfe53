/*
 * Connection holding a proxy host and port, defaulting to an empty host and port 8999 to match its
 * DefaultValue attributes. SerializationClone returns a shallow memberwise copy.
 */
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Serializable]
	public class ProxyServerConnection : BaseConnection
	{
		public ProxyServerConnection()
		{
			this.Host = string.Empty;
			this.Port = 8999;
		}

        [DefaultValue("")]
        public string Host { get; set; }

        [DefaultValue(8999)]
        public int Port { get; set; }

        public ProxyServerConnection SerializationClone()
        {
            var retval = this.MemberwiseClone() as ProxyServerConnection;

            return retval;
        }
    }
}
