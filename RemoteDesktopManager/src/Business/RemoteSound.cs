/*
 * Holds one sound device record for XML serialization. The constructor fills the string members,
 * and Clone returns a shallow copy.
 */
using Daldevel.ModelGenerator.Attributes;
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	[XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
	[Serializable()]
	[AngularModelGenerator(Excludes = new ModelCodeGenerationTarget[] { ModelCodeGenerationTarget.Api,
																		ModelCodeGenerationTarget.Angular,
																		ModelCodeGenerationTarget.CommandLine})]
	public class RemoteSound
	{
		#region Properties

		/// <summary>
		/// DMA buffer size in kilobytes. 0 (zero) is unknown.
		/// </summary>
		[Inventory( Sufix = "KB")]
		[DefaultValue(0)]
		public int DMABufferSize { get; set; }

		// The constructor's empty string matches this DefaultValue, so an empty value is omitted
		// on writing and restored on reading.
		[DefaultValue("")]
		public string Manufacturer { get; set; }

		[DefaultValue("")]
		public string Name { get; set; }

		[XmlAnyElement()]
		public XmlElement[] UnknownProperties { get; set; }

		#endregion

		// DMABufferSize is left at int's default of 0, which matches its DefaultValue.
		public RemoteSound()
		{
			Manufacturer = string.Empty;
			Name = string.Empty;
		}

		public RemoteSound Clone()
		{
			// The clone shares the UnknownProperties array with this instance.
			return this.MemberwiseClone() as RemoteSound;
		}
	}
}
