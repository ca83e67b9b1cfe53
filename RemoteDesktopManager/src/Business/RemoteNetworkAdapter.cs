/*
 * Holds one network adapter's inventory data as an XML-serializable object whose members are all
 * plain settable properties. The constructor starts every string as empty and every array as
 * empty, so a new adapter never has a null Ports when AddPorts copies it into a list. When
 * serialized, the ShouldSerialize methods leave out IPAddress and IPSubnet if they are null or
 * empty. UnknownProperties keeps XML elements that match no property.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Daldevel.ModelGenerator.Attributes;
using Daldevel.RemoteDesktopManager.Business.RemoteManagement;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    [AngularModelGenerator(Excludes = new[] {3, 2})]
    public class RemoteNetworkAdapter
    {
        public RemoteNetworkAdapter()
        {
            // AddPorts calls Ports.ToList() with no null check, so Ports starts as an empty array
            // rather than null.
            this.Ports = new RemotePort[] { };
            this.DatabasePath = String.Empty;
            this.Description = String.Empty;
            this.IPAddress = new string[] { };
            this.IPAddressMac = string.Empty;
            this.IPSubnet = new string[] { };
            this.IsAdapter = false;
            this.MACAddress = String.Empty;
            this.Name = String.Empty;
        }

        #region Properties        


        [InventoryAttribute(Name = "Database path")]
        [DefaultValue("")]
        public String DatabasePath { get; set; }


        [InventoryAttribute(Name = "Description", Enabled = true)]
        [DefaultValue("")]
        public String Description { get; set; }


        [InventoryAttribute(Name = "DHCP enabled")]
        [DefaultValue(false)]
        public bool DHCPEnabled { get; set; }


        [InventoryAttribute(Name = "IP address")]
        [DefaultValue(null)]
        public string[] IPAddress { get; set; }


        [InventoryAttribute(Name = "IP address", Enabled = true)]
        [DefaultValue(null)]
        public string IPAddressMac { get; set; }


        [InventoryAttribute(Name = "IP enabled")]
        [DefaultValue(false)]
        public bool IPEnabled { get; set; }


        [InventoryAttribute(Name = "IP subnet")]
        [DefaultValue(null)]
        public string[] IPSubnet { get; set; }

        [InventoryAttribute(Name = "IsAdapter")]
        [DefaultValue(false)]
        public bool IsAdapter { get; set; }


        [InventoryAttribute(Name = "MAC address", Enabled = true)]
        [DefaultValue("")]
        public String MACAddress { get; set; }


        [InventoryAttribute(Name = "Name", Enabled = true)]
        [DefaultValue("")]
        public String Name { get; set; }


        [InventoryAttribute(Name = "Ports")]
        [DefaultValue(null)]
        public RemotePort[] Ports { get; set; }

        // XmlAnyElement collects every element with no matching property while reading, and writes
        // those elements back out when the object is serialized.
        [XmlAnyElement]
        public XmlElement[] UnknownProperties { get; set; }

        #endregion

        // Merges ports by Number and skips any whose Number is already present. The check runs
        // against the growing list, so duplicates inside newPorts are dropped as well. For
        // example, existing {80} plus new {80, 443, 443} gives {80, 443}, and the first port seen
        // for each number is kept. A null newPorts leaves Ports unchanged.
        public void AddPorts(RemotePort[] newPorts)
        {
            if (newPorts == null)
                return;

            var ports = this.Ports.ToList();

            foreach (var port in newPorts)
            {
                if (ports.All(x => x.Number != port.Number))
                    ports.Add(port);
            }

            // A new array replaces Ports instead of the old one being changed, so a clone that
            // shares the old array still sees its original contents.
            this.Ports = ports.ToArray();
        }

        // MemberwiseClone is shallow. The clone shares the IPAddress, IPSubnet, Ports and
        // UnknownProperties arrays, so editing an element in one object shows in the other, while
        // assigning a new array does not.
        public RemoteNetworkAdapter Clone()
        {
            return this.MemberwiseClone() as RemoteNetworkAdapter;
        }
        
        // XmlSerializer calls ShouldSerializeX by name and omits X when it returns false. Here
        // IPAddress is skipped when ArrayUtils.IsNullOrEmpty reports it null or empty.
        public bool ShouldSerializeIPAddress()
        {
            return !ArrayUtils.IsNullOrEmpty(this.IPAddress);
        }       
        public bool ShouldSerializeIPSubnet()
        {
            return !ArrayUtils.IsNullOrEmpty(this.IPSubnet);
        }       
    }
}
