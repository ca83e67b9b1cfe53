/*
 * Describes one memory module reported by a remote computer as a serializable record. Each
 * property has a DefaultValue, so values still at their default are left out of the XML. Each also
 * has an Inventory attribute that gives it a label and, for some, an Enabled flag, a Format or an
 * EnumType. Text fields start empty and numeric codes start at zero.
 */
using Daldevel.Utils;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    [Daldevel.ModelGenerator.Attributes.AngularModelGenerator(Excludes = new[] { ModelGenerator.Attributes.Purpose.Web, ModelGenerator.Attributes.Purpose.Android })]
    [XmlSerializerAssemblyAttribute("Daldevel.RemoteManagement.XmlSerializers")]
    public class RemoteMemory
    {
        #region Constructors

        public RemoteMemory()
        {
            BankLabel = string.Empty;
            Capacity = string.Empty;
            Description = string.Empty;
            DeviceLocator = string.Empty;
            Manufacturer = string.Empty;
            Name = string.Empty;
            SerialNumber = string.Empty;
            Speed = string.Empty;
        }
        #endregion

        #region Public Properties

        [System.ComponentModel.DefaultValue("")]
        [Inventory(Name = "Bank label")]
        public string BankLabel {get; set; }

        // Capacity is kept as a string even though its Inventory attribute asks for Size
        // formatting.
        [System.ComponentModel.DefaultValue("")]
        [Inventory(Name = "Capacity", Enabled = true, Format = InventoryAttributeFormat.Size)]
        public string Capacity {get; set; }
        
        [System.ComponentModel.DefaultValue("")]
        [Inventory(Name = "Description")]
        public string Description {get; set; }
        
        [System.ComponentModel.DefaultValue("")]
        [Inventory(Name = "Device locator", Enabled = true)]
        public string DeviceLocator {get; set; }

        // FormFactor and MemoryType stay raw integer codes; only their Inventory attributes link
        // them to InventoryMemoryFormFactor and InventoryMemoryType.
        [System.ComponentModel.DefaultValue(0)]
        [Inventory(Name = "Form factor", EnumType = typeof(InventoryMemoryFormFactor))]
        public int FormFactor { get; set; }

        [System.ComponentModel.DefaultValue(0)]
        [Inventory(Name = "Interleave data Depth")]
        public int InterleaveDataDepth { get; set; }

        [System.ComponentModel.DefaultValue(0)]
        [Inventory(Name = "Interleave position")]
        public int InterleavePosition { get; set; }

        [System.ComponentModel.DefaultValue("")]
        [Inventory(Name = "Manufacturer")]
        public string Manufacturer {get; set; }

        [System.ComponentModel.DefaultValue(0)]
        [Inventory(Name = "Memory type", Enabled = true, EnumType = typeof(InventoryMemoryType))]
        public int MemoryType { get; set; }

        [System.ComponentModel.DefaultValue("")]
        [Inventory(Name = "Name", Enabled = true)]
        public string Name {get; set; }

        [System.ComponentModel.DefaultValue("")]
        [Inventory(Name = "Serial number")]
        public string SerialNumber {get; set; }

        [System.ComponentModel.DefaultValue("")]
        [Inventory(Name = "Speed", Enabled = true)]
        public string Speed {get; set; }

		// Holds XML child elements that match no property so they survive a read and a later
		// write.
		[XmlAnyElement]
        public System.Xml.XmlElement[] UnknownProperties { get; set; }

		#endregion

		#region Public Methods

		// Shallow copy; the UnknownProperties array is shared with the original.
		public RemoteMemory Clone()
		{
			return this.MemberwiseClone() as RemoteMemory;
		}

		#endregion
	}
}
