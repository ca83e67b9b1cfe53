/*
 * Holds one processor's inventory data as an XML-serializable object. Several values come in two
 * forms, a number and a string ending in Mac, for clock speed and for L2 and L3 cache size, and
 * the constructor starts the string forms empty. HyperThreadingEnabled is computed from the core
 * counts, and Clone gives a shallow copy.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using Daldevel.ModelGenerator.Attributes;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    [AngularModelGenerator(Excludes = new[] {3, 2})]
    public class RemoteProcessor
    {
        public RemoteProcessor()
        {
            this.Description = String.Empty;
            this.Manufacturer = String.Empty;
            this.Name = String.Empty;
            this.SocketDesignation = string.Empty;
            // The Mac string forms start empty while their numeric counterparts stay zero, so both
            // forms match their DefaultValue and are left out of the XML when unset.
            this.CurrentClockSpeedMac = string.Empty;
            this.L2CacheSizeMac = string.Empty;
            this.L3CacheSizeMac = string.Empty;
        }
        #region Properties


        [DefaultValue(0)]
        public int AddressWidth { get; set; }


        [InventoryAttribute(EnumType = typeof(InventoryProcessorArchitecture), Hide = true)]
        [DefaultValue(0)]
        public ushort Architecture { get; set; }


        [InventoryAttribute(EnumType = typeof(InventoryProcessorStatus))]
        [DefaultValue(0)]
        public int CpuStatus { get; set; }


        // Sufix "MHz" is set on CurrentClockSpeed, CurrentClockSpeedMac, ExtClock and
        // MaxClockSpeed.
        [InventoryAttribute(Sufix = "MHz")]
        [DefaultValue(0)]
        public uint CurrentClockSpeed { get; set; }


        [InventoryAttribute(Sufix = "MHz")]
        [DefaultValue("")]
        public string CurrentClockSpeedMac { get; set; }


        [DefaultValue(0)]
        public int CurrentVoltage { get; set; }


        [DefaultValue("")]
        public String Description { get; set; }


        [InventoryAttribute(Sufix = "MHz")]
        [DefaultValue(0)]
        public int ExtClock { get; set; }


        // Read-only and computed, so XmlSerializer does not write it. For example, 4 cores with 8
        // logical processors gives true, 4 with 4 gives false, and 0 with 0 gives false.
        public bool HyperThreadingEnabled => this.NumberOfLogicalProcessors > this.NumberOfCores;


        [DefaultValue(0)]
        public int L2CacheSize { get; set; }


        [DefaultValue("")]
        public string L2CacheSizeMac { get; set; }



        [DefaultValue(0)]
        public int L2CacheSpeed { get; set; }

        [DefaultValue(0)]
        public int L3CacheSize { get; set; }

        [DefaultValue("")]
        public string L3CacheSizeMac { get; set; }

        [DefaultValue(0)]
        public int L3CacheSpeed { get; set; }

        [DefaultValue("")]
        public String Manufacturer { get; set; }

        [InventoryAttribute(Sufix = "MHz")]
        [DefaultValue(0)]
        public int MaxClockSpeed { get; set; }

        [DefaultValue("")]
        public String Name { get; set; }
        
        [DefaultValue(0)]
        public UInt32 NumberOfCores { get; set; }

        [DefaultValue(0)]
        public UInt32 NumberOfLogicalProcessors { get; set; }

        [DefaultValue("")]
        public String SocketDesignation { get; set; }

        [XmlAnyElement]
        public XmlElement[] UnknownProperties { get; set; }
        #endregion

        // Shallow copy: only the UnknownProperties array is shared with the original, since every
        // other member is a value type or a string.
        public RemoteProcessor Clone()
        {
            return this.MemberwiseClone() as RemoteProcessor;
        }
    }
}
