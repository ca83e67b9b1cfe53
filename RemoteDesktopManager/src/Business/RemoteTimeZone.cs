/*
 * Holds one time zone description for XML serialization. Clone returns a shallow copy.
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
	[AngularModelGenerator(Excludes = new ModelCodeGenerationTarget[] { ModelCodeGenerationTarget.Api, ModelCodeGenerationTarget.Angular, ModelCodeGenerationTarget.CommandLine })]
	public class RemoteTimeZone
	{
		#region Properties

		[DefaultValue("")]
		public string Description { get; set; }

		[XmlAnyElement()]
		public XmlElement[] UnknownProperties { get; set; }

		#endregion

		public RemoteTimeZone()
		{
			// The empty string matches the DefaultValue, so an empty description is omitted and
			// reads back empty.
			Description = string.Empty;
		}

		public RemoteTimeZone Clone()
		{
			// The clone shares the UnknownProperties array with this instance.
			return this.MemberwiseClone() as RemoteTimeZone;
		}
	}
}
