/*
 * Holds virtual machine console connection settings and converts them to and from XML with a
 * serializer built on each call. Hostname may carry a port, which Port and HostWithoutPort split
 * out. The password is kept encrypted in SafePassword, with Password as its decrypting view.
 */
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class VmrcConfiguration
	{
		public static int DEFAULT_PORT;

		public VmrcConfiguration()
		{
			this.Hostname = string.Empty;
			this.Password = string.Empty;
			this.UserName = string.Empty;
			this.Domain = string.Empty;
			this.VMPathAndFile = string.Empty;
			this.VMid = string.Empty;
			this.VMName = string.Empty;
		}

		public bool AuthPassthrough { get; set; }
		
		[DefaultValue("")]
		public string Domain { get; set; }
		
		public bool Fullsreen { get; set; }

		/// <summary>
		/// False when Port is 0 or 5900, the value Port passes to GetPortFromFullHostname; any
		/// other port gives true.
		/// </summary>
		[XmlIgnore]
		public bool HasPort => this.Port != 0 && this.Port != 5900;

		public string Hostname { get; set; }

		[XmlIgnore]
		public string HostWithoutPort => this.Hostname.GetHostFromFullHostname();

		/// <summary>
		/// Not marked XmlIgnore, so whether it is written depends on PasswordSpecified; an empty
		/// SafePassword is returned as is, without decrypting.
		/// </summary>
		public string Password
		{
			get
			{
				if (string.IsNullOrEmpty(this.SafePassword)) return this.SafePassword; 
				return Managers.EncryptionManager.DecryptBasic(this.SafePassword, Key());
			}
			set
			{
				this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, Key());
			}
		}
		
		[XmlIgnore]
		public int Port => this.Hostname.GetPortFromFullHostname(5900);

		[DefaultValue(false)]
		public bool PromptForVMName { get; set; }
		
		[DefaultValue("")]
		public string SafePassword { get; set; }
		
		[DefaultValue("")]
		public string UserName { get; set; }
		
		[DefaultValue(false)]
		public bool UseVMPlayer { get; set; }

		[DefaultValue("")]
		public string VMid { get; set; }

		[DefaultValue("")]
		public string VMName { get; set; }

		[DefaultValue("")]
		public string VMPathAndFile { get; set; }

		[DefaultValue(VMWareConsoleType.Default)]
		public VMWareConsoleType VMWareConsole { get; set; }

		public static VmrcConfiguration FromXml(string param)
		{
			if (string.IsNullOrEmpty(param))
			{
				return new VmrcConfiguration();
			}

			XmlSerializer serialiser = new XmlSerializer(typeof(VmrcConfiguration));
			using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(param)))
			{
				return (VmrcConfiguration)serialiser.Deserialize(ms);
			}
		}

		/// <summary>
		/// XmlSerializer calls this ShouldSerialize method to decide whether to emit the Password
		/// element.
		/// </summary>
		public bool ShouldSerializePassword()
		{
			return !string.IsNullOrEmpty(this.Password) && string.IsNullOrEmpty(this.SafePassword);
		}

		public string ToXml()
		{
			XmlSerializer serialiser = new XmlSerializer(typeof(VmrcConfiguration));

			using (MemoryStream ms = new MemoryStream())
			{
				serialiser.Serialize(ms, this);
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		private static string Key()
		{
			// Changing this key leaves SafePassword values already written undecryptable.
			return "Mwa ha ha ha !";
		}

		#region XmlIgnores

		/// <summary>
		/// Exposes the same test under the Specified name the serializer also recognizes; the
		/// setter ignores values assigned during deserialization.
		/// </summary>
		[XmlIgnore()]
		public bool PasswordSpecified { get { return this.ShouldSerializePassword(); } set { } }
		#endregion
	}
}
