/*
 * Holds an entry's browser-extension matching settings as a plain XML-serialized object, with no
 * logic beyond starting RegularExpression empty.
 */
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Serializable]
	[XmlSerializerAssembly("Core.XmlSerializers")]
	public class BrowserExtensionMetaData
	{
		public BrowserExtensionMetaData()
		{
			// XmlSerializer neither writes nor assigns a value equal to its DefaultValue, so
			// starting empty means an omitted element reads back as empty, not null.
			this.RegularExpression = string.Empty;
		}

		[DefaultValue(false)]
		public bool Enabled { get; set; }
		[DefaultValue(false)]
		public bool UseRegularExpression { get; set; }
		[DefaultValue("")]
		public string RegularExpression { get; set; }
		[DefaultValue(BrowserExtensionLinkerCompareType.Default)]
		public BrowserExtensionLinkerCompareType CompareType { get; set; }
	}
}
