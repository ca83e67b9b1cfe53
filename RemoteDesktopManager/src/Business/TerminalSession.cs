using System;
using System.Collections.Generic;
using System.Net;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [System.Xml.Serialization.XmlSerializerAssembly("Core.XmlSerializers")]
    public class TerminalSession
    {
        public TerminalSession()
        {
            Address = null;
            AddressFamily = 0;
            ClientName = string.Empty;
            DomainName = string.Empty;
            Processes = new List<TerminalSessionProcess>();
            ServerName = string.Empty;
            SessionID = 0;
            State = string.Empty;
            Status = false;
            UserName = string.Empty;
            WinStationName = string.Empty;
        }

        public byte[] Address { get; set; }

        [System.ComponentModel.DefaultValue(0)]
        public int AddressFamily { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string ClientName { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string DomainName { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public IPAddress IPAddress
        {
            get
            {
                try
                {
                    return new IPAddress(Address);
                }
                catch (Exception)
                {
                    //Ignore Exception
                }

                return new IPAddress(0);
            }
        }

        public List<TerminalSessionProcess> Processes { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string ServerName { get; set; }

        [System.ComponentModel.DefaultValue(0)]
        public int SessionID { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string State { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool Status { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string UserName { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string WinStationName { get; set; }

        /// <summary>The user as DOMAIN\user, or the user alone when there is no domain.</summary>
        public string FullUserName => string.IsNullOrEmpty(DomainName) ? UserName : DomainName + "\\" + UserName;

        /// <summary>
        /// IdleTime, ServerOpened and StateDisplayText have no DefaultValue and are not set in the
        /// constructor, so they start as null or false.
        /// </summary>
        public string IdleTime { get; set; }

        public bool ServerOpened { get; set; }

        public string StateDisplayText { get; set; }

        /// <summary>
        /// XmlSerializer looks up ShouldSerialize plus the property name; false omits the element,
        /// so a null or zero-length Address writes nothing.
        /// </summary>
        public bool ShouldSerializeAddress()
        {
            return (Address != null) && (Address.Length > 0);
        }

        /// <summary>
        /// Likewise a null or empty Processes list writes no element.
        /// </summary>
        public bool ShouldSerializeProcesses()
        {
            return (Processes != null) && (Processes.Count > 0);
        }
    }
}
