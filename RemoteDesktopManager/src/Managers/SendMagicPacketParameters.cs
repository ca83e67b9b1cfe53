using Daldevel.RemoteDesktopManager.Business.Models;
using System;
using System.ComponentModel;
using System.Net;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Wake-on-LAN send settings, stored as XML.
    /// </summary>
    [Serializable]
    [XmlSerializerAssemblyAttribute(AssemblyName="Core.XmlSerializers")]
    public class SendMagicPacketParameters
    {
        /// <summary>
        /// The packet is sent three times unless set otherwise; the port starts at zero.
        /// </summary>
        public SendMagicPacketParameters() {
            this.MacAddress = null;
            this.BroadcastIPAddress = null;
            this.Port = 0;
            this.SendCount = 3;
        }

        /// <summary>
        /// The broadcast ip address
        /// </summary>
        [XmlIgnore]
        public IPAddress BroadcastIPAddress {
            get;
            set;
        }

        /// <summary>
        /// The broadcast ip address as string
        /// </summary>
        [DefaultValue("")] 
        public string BroadcastIPAddressAsString {
            get {
                if(this.BroadcastIPAddress != null)
                    return this.BroadcastIPAddress.ToString();
                return String.Empty;
            }
            // An empty value clears the address, and text that is not an IP address makes
            // IPAddress.Parse throw while reading.
            set {
                if(!String.IsNullOrEmpty(value))
                    this.BroadcastIPAddress = IPAddress.Parse(value);
                else
                    this.BroadcastIPAddress = null;
            }
        }

        /// <summary>
        /// The target mac address
        /// </summary>
        [DefaultValue(null)]
        public byte[] MacAddress {
            get;
            set;
        }

        /// <summary>
        /// The destination port
        /// </summary>
        [DefaultValue(0)]
        public int Port {
            get;
            set;
        }

        /// <summary>
        /// The number of time the packet will be sent on the network
        /// </summary>
        [DefaultValue(3)]
        public int SendCount {
            get;
            set;
        }
    }
}
