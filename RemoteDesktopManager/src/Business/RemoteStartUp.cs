/*
 * Holds one startup entry as four strings plus the unknown XML elements kept for round trips.
 * Clone returns a shallow copy.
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
	[AngularModelGenerator(Excludes = new ModelCodeGenerationTarget[] { ModelCodeGenerationTarget.Api, ModelCodeGenerationTarget.Angular, ModelCodeGenerationTarget.CommandLine})]
	public class RemoteStartUp
	{
		#region Properties

		[DefaultValue("")]
		public string Command { get; set; }

		[DefaultValue("")]
		public string Location { get; set; }

		[DefaultValue("")]
		public string Name { get; set; }

		// Unmatched XML elements land here and are written back out.
		[XmlAnyElement()]
		public XmlElement[] UnknownProperties { get; set; }

		[DefaultValue("")]
		public string User { get; set; }

		#endregion

		// Each string starts empty to equal its DefaultValue, so omitted members read back as
		// empty.
		public RemoteStartUp()
		{
			Command = string.Empty;
			Location = string.Empty;
			Name = string.Empty;
			User = string.Empty;
		}

		public RemoteStartUp Clone()
		{
			// Strings are immutable, so only UnknownProperties ends up shared with the clone.
			return this.MemberwiseClone() as RemoteStartUp;
		}
	}
}
