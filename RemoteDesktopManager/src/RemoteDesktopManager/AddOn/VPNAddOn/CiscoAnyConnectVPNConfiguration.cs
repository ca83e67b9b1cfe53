/*
 * Holds the settings for driving a Cisco AnyConnect VPN connection and converts them to and from
 * XML with one lazily created, shared serializer. FromXml returns constructor defaults for null or
 * empty input and otherwise deserializes UTF-8 text; ToXml writes the object back the same way.
 * Password and Pin are kept only in encrypted form, in SafePassword and SafePin. Each is encrypted
 * and decrypted with the same fixed key from Key().
 */
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace RemoteDesktopManager.AddOn.VPNAddOn
{
	public class CiscoAnyConnectVPNConfiguration
	{
		private static XmlSerializer serializer;

		/// <summary>
		/// Apart from Password, each value set here equals the property's DefaultValue, which
		/// XmlSerializer neither writes nor assigns on reading. Keeping the two in step means an
		/// omitted element reads back as the value it had when written; changing one without the
		/// other turns an omitted default into a different value after a round trip.
		/// </summary>
		public CiscoAnyConnectVPNConfiguration() {
			this.Host = string.Empty;
			this.Password = string.Empty;
			this.UserName = string.Empty;
			this.Domain = string.Empty;
			this.WaitDelay = 15;
			this.WaitPriorCredential = 2;
			this.ConnectAnywayBeforeAuthentication = true;
			this.Group = string.Empty;
			this.GroupNumber = 0;
			this.CertificateSecondPromptMode = CiscoAnyConnectCertificateSecondPromptMode.BeforeCredentials;
			this.ConnectionTimeout = 5;
			this.ConnectAnywayAuthenticationMode = CiscoAnyConnectConnectAnywayAuthenticationMode.BeforeAuthentication;
			this.ConnectAnywayAuthenticationWindow = CiscoAnyConnectConnectAnywayAuthenticationMode.None;
			this.AfterPinWaitTime = 0;
			this.AfterSecondPasswordWaitTime = 15;
			this.SecondPasswordDeviceNumber = 0;
			this.HostWindowIndex = 1;
			this.ConnectAnywayWindowIndex = 2;
			this.CredentialsWindowIndex = 2;
		}

		[DefaultValue(0)]
		public int AfterPinWaitTime { get; set; }
		[DefaultValue(15)]
		public int AfterSecondPasswordWaitTime { get; set; }
		[DefaultValue(CiscoAnyConnectCertificateSecondPromptMode.BeforeCredentials)]
		public CiscoAnyConnectCertificateSecondPromptMode CertificateSecondPromptMode { get; set; }
		[DefaultValue(CiscoAnyConnectConnectAnywayAuthenticationMode.BeforeAuthentication)]
		public CiscoAnyConnectConnectAnywayAuthenticationMode ConnectAnywayAuthenticationMode { get; set; }
		[DefaultValue(CiscoAnyConnectConnectAnywayAuthenticationMode.None)]
		public CiscoAnyConnectConnectAnywayAuthenticationMode ConnectAnywayAuthenticationWindow { get; set; }
		[DefaultValue(true)]
		public bool ConnectAnywayBeforeAuthentication { get; set; }
		[DefaultValue(false)]
		public bool ConnectAnywayConfirmation { get; set; }
		[DefaultValue(2)]
		public int ConnectAnywayWindowIndex { get; set; }
		[DefaultValue(5)]
		public int ConnectionTimeout { get; set; }
		[DefaultValue(2)]
		public int CredentialsWindowIndex { get; set; }
		[DefaultValue(false)]
		public bool DigitalCertificateAnswer { get; set; }
		[DefaultValue(false)]
		public bool DigitalCertificateAnswerYes { get; set; }
		[DefaultValue("")]
		public string Domain { get; set; }
		[DefaultValue("")]
		public string Group { get; set; }
		[DefaultValue(0)]
		public int GroupNumber { get; set; }
		[DefaultValue("")]
		public string Host { get; set; }
		[DefaultValue(1)]
		public int HostWindowIndex { get; set; }
		[DefaultValue(false)]
		public bool KillVpnCliProcess { get; set; }
		[DefaultValue(false)]
		public bool KillVpnUiProcess { get; set; }
		[DefaultValue(false)]
		public bool LegacyKillMethod { get; set; }

		/// <summary>
		/// Neither accessor checks for empty input, so the getter always passes SafePassword to
		/// DecryptBasic and the setter always encrypts.
		/// </summary>
		[XmlIgnore]
		public string Password { get { return Daldevel.RemoteDesktopManager.Managers.EncryptionManager.DecryptBasic(this.SafePassword, Key()); } set { this.SafePassword = Daldevel.RemoteDesktopManager.Managers.EncryptionManager.EncryptBasic(value, Key()); } }
		/// <summary>
		/// The constructor does not set Pin, so SafePin stays null until Pin is assigned or XML
		/// supplies it, and the getter then hands null to DecryptBasic.
		/// </summary>
		[XmlIgnore]
		public string Pin { get { return Daldevel.RemoteDesktopManager.Managers.EncryptionManager.DecryptBasic(this.SafePin, Key()); } set { this.SafePin = Daldevel.RemoteDesktopManager.Managers.EncryptionManager.EncryptBasic(value, Key()); } }
		[DefaultValue("")]
		public string SafePassword { get; set; }
		[DefaultValue("")]
		public string SafePin { get; set; }
		[DefaultValue(0)]
		public int SecondPasswordDeviceNumber { get; set; }
		[DefaultValue(CiscoAnyConnectSecondPasswordMode.None)]
		public CiscoAnyConnectSecondPasswordMode SecondPasswordMode {get;set;}
		[DefaultValue(false)]
		public bool SendPin { get; set; }
		[DefaultValue(false)]
		public bool SpecifyGroupNumber { get; set; }
		/// <summary>
		/// Without a DefaultValue, this is written to XML every time, even when false.
		/// </summary>
		public bool UseOldCommandLineLayout { get; set; }
		[DefaultValue("")]
		public string UserName { get; set; }
		[DefaultValue(15)]
		public int WaitDelay { get; set; }
		[DefaultValue(2)]
		public int WaitPriorCredential { get; set; }
    
    #region I/O
		private static XmlSerializer Serializer {
			get {
				if (serializer == null) { serializer = new XmlSerializer(typeof(CiscoAnyConnectVPNConfiguration)); }
				return serializer;
			}
		}

		/// <summary>
		/// For example, an empty string returns an object with WaitDelay 15, ConnectionTimeout 5
		/// and HostWindowIndex 1.
		/// </summary>
		public static CiscoAnyConnectVPNConfiguration FromXml(string parameters)
		{
			if (string.IsNullOrEmpty(parameters) == true) { return new CiscoAnyConnectVPNConfiguration(); }
			using (System.IO.MemoryStream stream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(parameters))) {
				return (CiscoAnyConnectVPNConfiguration)Serializer.Deserialize(stream);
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

		/// <summary>
		/// The fixed key shared by the Password and Pin accessors.
		/// </summary>
		private string Key()
		{
			return "CiscoAnyConnect";
		}

		/// <summary>
		/// XmlSerializer stores these nested enums by member name, so renaming a member stops
		/// stored settings that use the old name from reading back.
		/// </summary>
		public enum CiscoAnyConnectCertificateSecondPromptMode
		{
			DoNothing = 0,
			BeforeCredentials = 1,
			AfterCredentials = 2,
		}
		/// <summary>
		/// Serves both ConnectAnywayAuthenticationMode, which defaults to BeforeAuthentication (0),
		/// and ConnectAnywayAuthenticationWindow, which defaults to None (3).
		/// </summary>
		public enum CiscoAnyConnectConnectAnywayAuthenticationMode
		{
			BeforeAuthentication = 0,
			AfterAuthentication = 1,
			Both = 2,
			None = 3
		}

		/// <summary>
		/// Typed by SecondPasswordMode, which defaults to None and is then left out of the XML.
		/// </summary>
		public enum CiscoAnyConnectSecondPasswordMode
		{
			None = 0,
			Push = 1,
			Sms = 2,
			Phone = 3,
			Custom = 4,
			CustomPrompt = 5,
		}
	}
}
