/*
 * Holds VPN add-on settings, including an optional configuration file kept as bytes, and converts
 * them to and from XML through one shared serializer. The password is written only as
 * EncryptedPassword; Password encrypts into it and decrypts from it with a fixed key.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class TheGreenBowVPNAddOnConfiguration
	{
		static XmlSerializer serializer;
		private static XmlSerializer Serializer
		{
			get
			{
				if (serializer == null)
				{
					serializer = new XmlSerializer(typeof(TheGreenBowVPNAddOnConfiguration));
				}
				return serializer;
			}
		}

		public TheGreenBowVPNAddOnConfiguration()
		{
			this.Connection = string.Empty;
			this.ConfigFileName = string.Empty;
			this.ConfigFile = null;
			this.StoreConfig = false;
			this.EncryptedPassword = string.Empty;
		}

		public byte[] ConfigFile { get; set; }
		
		public string ConfigFileName { get; set; }
		
		public string Connection { get; set; }
		
		public string EncryptedPassword { get; set; }
		
		/// <summary>
		/// Not written to XML; both accessors call the encryption manager directly, with no special
		/// case for null or empty values.
		/// </summary>
		[XmlIgnore]
		public string Password
		{
			get	{ return Managers.EncryptionManager.DecryptBasic(this.EncryptedPassword, this.Key()); }
			set { this.EncryptedPassword = Managers.EncryptionManager.EncryptBasic(value, this.Key()); }
		}
		
		public bool StoreConfig { get; set; }

		public static TheGreenBowVPNAddOnConfiguration FromXml(string parameters)
		{
			// Null or empty text gives the constructor's defaults: empty strings, no ConfigFile
			// and StoreConfig false.
			if (string.IsNullOrEmpty(parameters))
			{
				return new TheGreenBowVPNAddOnConfiguration();
			}

			using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(parameters)))
			{
				return (TheGreenBowVPNAddOnConfiguration)Serializer.Deserialize(ms);
			}
		}

		public string ToXml()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				Serializer.Serialize(ms, this);
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		private string Key()
		{
			return "Daldevel";
		}
	}
}
