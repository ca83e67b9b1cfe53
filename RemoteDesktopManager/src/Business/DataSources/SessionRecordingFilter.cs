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

		/// <summary>
		/// The vaults to list, in the form of the views that pass a list: the data sources filter
		/// on one vault, RepositoryID, so the first one is kept.
		/// </summary>
		[XmlIgnore]
		public string[] RepositoriesID
		{
			get => string.IsNullOrEmpty(RepositoryID) ? Array.Empty<string>() : new[] { RepositoryID };
			set => RepositoryID = value != null && value.Length > 0 ? value[0] : string.Empty;
		}

		[DefaultValue(null)]
		public DateTime? StartDate { get; set; }
	}
}
