/*
 * Holds the computer-system details read from a remote computer as a serializable record. Text
 * fields default to empty strings so unset ones are left out of the XML, and UnknownProperties
 * catches unrecognized XML elements so they survive a read and a later write.
 */
using Daldevel.Utils;
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Serializable()]
    [Daldevel.ModelGenerator.Attributes.AngularModelGenerator(Excludes = new[] { ModelGenerator.Attributes.Purpose.Web, ModelGenerator.Attributes.Purpose.Android })]
    [XmlSerializerAssemblyAttribute("Daldevel.RemoteManagement.XmlSerializers")]
    public class RemoteComputerSystem
	{
		#region Constructors

		// Setting each string to empty matches its DefaultValue(""), so XmlSerializer skips
		// writing these fields until a real value is assigned.
		public RemoteComputerSystem()
		{
            Domain = string.Empty;
            Manufacturer = string.Empty;
            Model = string.Empty;
            SystemType = string.Empty;
        }
		#endregion
        
		#region Public Properties

		[System.ComponentModel.DefaultValue("")]
		public string Domain { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Manufacturer {get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Model { get; set; }

        [System.ComponentModel.DefaultValue(0)]
        public uint NumberOfProcessors { get; set; }

		[System.ComponentModel.DefaultValue("")]
        public string SystemType { get; set; }

		[XmlAnyElement]
        public System.Xml.XmlElement[] UnknownProperties { get; set; }


		#endregion

		#region Public Methods

		// MemberwiseClone makes a shallow copy, so the clone and the original share the same
		// UnknownProperties array.
		public RemoteComputerSystem Clone()
		{
			return this.MemberwiseClone() as RemoteComputerSystem;
		}

		#endregion
	}
}
