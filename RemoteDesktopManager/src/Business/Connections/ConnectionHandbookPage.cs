/*
 * Represents one handbook page of a connection: its text in Data, creation and change stamps, and
 * display helpers. The parameterless constructor gives each page a new GUID string as ID and empty
 * strings, and deserialization then overwrites these with stored values. Changed is kept out of
 * XML, so it only tracks edits in memory.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Connections
{
	[Serializable]
	[XmlSerializerAssembly("Core.XmlSerializers")]
	[XmlSerializerFormat]
	public class ConnectionHandbookPage
	{
		public ConnectionHandbookPage()
		{
			this.ID = Guid.NewGuid().ToString();
			this.CreationLoggedUsername = string.Empty;
			this.CreationUsername = string.Empty;
			this.ModifiedLoggedUsername = string.Empty;
			this.ModifiedUsername = string.Empty;
			this.Name = string.Empty;
			this.Data = string.Empty;
		}

		[XmlIgnore]
		public bool Changed { get; set; }

		public string ConnectionID { get; set; }

		public DateTime CreationDate { get; set; }
		[DefaultValue("")]
		public string CreationLoggedUsername { get; set; }
		[DefaultValue("")]
		public string CreationUsername { get; set; }

		[DefaultValue("")]
		public string Data { get; set; }

		[DefaultValue(false)]
		public bool Default { get; set; }

		/// <summary>The format of Data.</summary>
		public DocumentationType DocumentationType { get; set; }

		public string DisplayName {
			get
			{
				if (this.Name == "@@HOME@@") { this.Name = UIResources.lblHome; }
				return this.Name;
			}
		}

		public string DisplayNameWithDefaultIndicator {
			get
			{
				// For example, a default page named Setup shows as "Setup*".
				if (this.Default) { return this.DisplayName + "*"; }
				return this.DisplayName;
			}
		}

		public string ID { get; set; }

		public DateTime ModifiedDate { get; set; }
		[DefaultValue("")]
		public string ModifiedLoggedUsername { get; set; }
		[DefaultValue("")]
		public string ModifiedUsername { get; set; }

		[DefaultValue("")]
		public string Name { get; set; }

		public int SortPriority { get; set; }

		public override string ToString()
		{
			return this.DisplayName;
		}
	}
}
