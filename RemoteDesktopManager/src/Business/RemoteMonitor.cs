/*
 * Describes one monitor reported by a remote computer as a serializable record. Default values
 * keep unset fields out of the XML, and UnknownProperties catches unknown elements.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    [Daldevel.ModelGenerator.Attributes.AngularModelGenerator(Excludes = new[] { ModelGenerator.Attributes.Purpose.Web, ModelGenerator.Attributes.Purpose.Android })]
    [XmlSerializerAssemblyAttribute("Daldevel.RemoteManagement.XmlSerializers")]
    public class RemoteMonitor
    {
        #region Constructors

        public RemoteMonitor()
        {
            Manufacturer = string.Empty;
            Name = string.Empty;
        }
        #endregion

        #region Public Properties

        // Availability is a raw integer code; its Inventory attribute names
        // InventoryMonitorAvailability as the enum to read it with.
        [Inventory(EnumType = typeof(InventoryMonitorAvailability))]
        [System.ComponentModel.DefaultValue(0)]
        public int Availability { get; set; }

        // Bandwidth is stored as a plain integer; the Inventory attribute supplies the MHz suffix.
        [Inventory(Sufix = "MHz")]
        [System.ComponentModel.DefaultValue(0)]
        public int Bandwidth { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Manufacturer {get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Name {get; set; }

        [System.ComponentModel.DefaultValue(0)]
        public int ScreenHeight { get; set; }

        [System.ComponentModel.DefaultValue(0)]
        public int ScreenWidth { get; set; }

		[XmlAnyElement]
        public System.Xml.XmlElement[] UnknownProperties { get; set; }

		#endregion

		#region Public Methods

		// Shallow copy that shares UnknownProperties with the original.
		public RemoteMonitor Clone()
		{
			return this.MemberwiseClone() as RemoteMonitor;
		}

		#endregion
	}
}
