/*
 * Holds SecureCRT launch settings and converts them to and from XML with one shared serializer.
 * The password is kept only as SafePassword. Password encrypts it on set, and on get decrypts it
 * with the current routine, falling back to an older cipher.
 */
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace RemoteDesktopManager.AddOn.SecureCRTAddOn
{
	public class SecureCRTConfiguration
	{
		private static XmlSerializer serializer;

		public SecureCRTConfiguration() {
			this.OtherParameters = string.Empty;
			this.SessionName = string.Empty;
			this.NewTab = true;
			this.SharedSessionsDirectory = string.Empty;
			this.UserName = string.Empty;
			this.Password = string.Empty;
			this.WaitDelay = 15;
		}

		[DefaultValue(true)]
		public bool NewTab { get; set; }
		[DefaultValue("")]
		public string OtherParameters { get; set; }

		[XmlIgnore]
		public string Password { 
			get { 
				var d = Daldevel.RemoteDesktopManager.Managers.EncryptionManager.DecryptBasic(this.SafePassword, Key());
				// A null result from DecryptBasic sends the value to LegacyCypher.Decipher with
				// the same key. Because the setter always uses EncryptBasic, the next assignment
				// stores the password in the current format.
				return d == null ? LegacyCypher.Decipher(this.SafePassword, Key()) : d;
			} 
			set { this.SafePassword = Daldevel.RemoteDesktopManager.Managers.EncryptionManager.EncryptBasic(value, Key()); } 
		}
		[DefaultValue("")]
		public string SafePassword { get; set; }

		[DefaultValue(SecureCRTType.Session)]
		public SecureCRTType SecureCRTType { get; set; }

		[DefaultValue("")]
		public string SessionName { get; set; }
		[DefaultValue("")]
		public string SharedSessionsDirectory { get; set; }
		[DefaultValue("")]
		public string UserName { get; set; }
		[DefaultValue(15)]
		public int WaitDelay { get; set; }
    
    #region I/O
		private static XmlSerializer Serializer {
			get {
				// Built on first use and reused by every later FromXml and ToXml call.
				if (serializer == null) { serializer = new XmlSerializer(typeof(SecureCRTConfiguration)); }
				return serializer;
			}
		}

		public static SecureCRTConfiguration FromXml(string parameters)
		{
			// Null or empty input yields the constructor defaults, such as WaitDelay 15 and NewTab
			// true; malformed XML makes Deserialize throw InvalidOperationException, which is not
			// caught here.
			if (string.IsNullOrEmpty(parameters) == true) { return new SecureCRTConfiguration(); }
			using (System.IO.MemoryStream stream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(parameters))) {
				return (SecureCRTConfiguration)Serializer.Deserialize(stream);
			}
		}

		public string ToXml()
		{
			using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
				Serializer.Serialize(stream, this);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}
    #endregion

		private static string Key()
		{
			return "SecureCRT";
		}

	}
}
