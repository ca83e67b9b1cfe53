/*
 * Describes one connection in a play list by data source, connection, group and open mode; every
 * property except Index is written to XML.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Serializable]
	[XmlSerializerAssembly("Core.XmlSerializers")]
	public class ConnectionPlayListItem
	{
		public ConnectionPlayListItem() { }
		/// <summary>
		/// OpenConnectionMode and Index keep their types' zero values here.
		/// </summary>
		public ConnectionPlayListItem(Guid dataSourceID, Guid connectionID, string groupMain) 
		{
			this.ConnectionID = connectionID;
			this.DataSourceID = dataSourceID;
			this.GroupMain = groupMain;
		}
		public ConnectionPlayListItem(Guid dataSourceID, Guid connectionID, OpenConnectionMode openConnectionMode, string groupMain, int index) 
		{
			this.ConnectionID = connectionID;
			this.DataSourceID = dataSourceID;
			this.OpenConnectionMode = openConnectionMode;
			this.GroupMain = groupMain;
			this.Index = index;
		}

		public Guid ConnectionID { get; set; }
		public Guid DataSourceID { get; set; }
		public string GroupMain { get; set; }
		/// <summary>
		/// Not written to XML, so a deserialized item has Index 0.
		/// </summary>
		[XmlIgnore]
		public int Index { get; set; }
		[DefaultValue(OpenConnectionMode.Default)]
		public OpenConnectionMode OpenConnectionMode { get; set; }
	}
}
