using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	[Serializable]
	[XmlSerializerAssembly("RemoteDesktopManager.Core.XmlSerializers")]
	public class SessionRecordingFilter
	{
		/// <summary>
		/// Null means no entry filter; XmlSerializer leaves a property out of the output while it
		/// equals its DefaultValue.
		/// </summary>
		[DefaultValue(null)]
		public Guid? ConnectionID { get; set; }

		[DefaultValue(null)]
		public DateTime? EndDate { get; set; }

		[DefaultValue("")]
		public string RepositoryID { get; set; }

		[DefaultValue(null)]
		public DateTime? StartDate { get; set; }
	}
}
