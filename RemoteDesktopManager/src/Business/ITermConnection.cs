/*
 * Holds the settings of an iTerm entry: connection and serial options, fonts, cursor and
 * scrollback behaviour, logging, SSH forwarding, and a full custom colour palette, all serialized
 * by XmlSerializer. The password and the private key passphrase are exposed in plain form but
 * stored only as SafePassword and SafePrivateKeyPassPhrase. Both are encrypted and decrypted with
 * the single key from GetPasswordStorageKey. Two ...Specified flags decide whether Encoding and
 * PortForwardings are written. ConvertFrom and ConvertUserNameFrom let the base class push a
 * password or user name in, and CloneProject makes shallow copies.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	using System;
	using System.ComponentModel;
	using System.Xml.Serialization;

	using Daldevel.Utils;

	[Serializable()]
	public class ITermConnection : BaseConnection
	{
		/// <summary>
		/// Every value set here that has a DefaultValue attribute matches it. This matters because
		/// XmlSerializer omits a value equal to its DefaultValue, and a missing element reloads as
		/// the constructor's value, so a mismatch would turn a saved default into the constructor's
		/// value.
		/// </summary>
		public ITermConnection()
		{
			this.AutoSetLocaleVariables = true;

			this.BackgroundTransparency = 0;

			this.BaudRate = 9600;

			this.DataBits = BitsPerByte.cs8;

			this.BlinkCursor = false;

			this.CloseWindowOnDisconnect = true;

			this.CursorType = ITermCursorType.Underline;

			this.CustomCommand = string.Empty;

			this.DeleteSendsControlH = false;

			this.EnableXTermMouseReporting = false;

			// The value 4 matches both the DefaultValue and the check in EncodingSpecified. A
			// connection left at 4 therefore writes no Encoding element and gets 4 back from this
			// line on reload.
			this.Encoding = 4;

			this.FontAntiAliased = true;
			this.FontName = "Monaco";
			this.FontSize = 12;

			this.IdleCode = 0;

			this.LogDirectory = String.Empty;

			this.LogSessions = false;

			this.NonAsciiFontAntiAliased = true;
			this.NonAsciiFontName = "Monaco";
			this.NonAsciiFontSize = 12;

			this.OptionLeft = ITermOptionKeyType.Normal;

			this.OptionRight = ITermOptionKeyType.Normal;

			this.PortName = string.Empty;

			this.ProtocolType = ITermProtocolType.Command;

			// This sets the stored field directly. PrivateKeyPassPhrase below goes through its
			// setter, which likewise ends with an empty SafePrivateKeyPassPhrase.
			this.SafePassword = string.Empty;

			this.ScrollbackLines = 1000;

			this.SendIdleCode = false;

			this.SetBaudRate = false;

			this.SetDataBits = false;

			this.SilenceBell = false;

			this.SmartCursorColor = true;

			this.SshAgentForwarding = false;

			this.SshX11Forwarding = false;

			this.TerminalName = "xterm";

			this.UnlimitedScrollback = false;

			this.UserName = string.Empty;

			this.PortForwardings = ArrayUtils.Empty;

			this.PrivateKeyType = PrivateKeyType.NoKey;
			this.PrivateKeyFileName = string.Empty;
			this.PrivateKeyPassPhrase = string.Empty;

			//Custom color

			this.CustomColorForeground = "#BBBBBB";
			// The colours are kept as plain strings and are not parsed in this class. Each one in
			// this block, like the foreground above, equals its DefaultValue, so an untouched
			// colour is not written to the XML.
			this.CustomColorBackground = "#000000";
			this.CustomColorBold = "#FFFFFF";
			this.CustomColorSelection = "#B5D5FB";
			this.CustomColorSelectedText = "#000000";
			this.CustomColorCursor = "#BBBBBB";
			this.CustomColorCursorText = "#FFFFFF";
			this.CustomColorNormalBlack = "#000000";
			this.CustomColorNormalRed = "#BC221C";
			this.CustomColorNormalGreen = "#51BD23";
			this.CustomColorNormalYellow = "#BBBB2C";
			this.CustomColorNormalBlue = "#0C1CBB";
			this.CustomColorNormalMagenta = "#BD2EBB";
			this.CustomColorNormalCyan = "#4EBDBC";
			this.CustomColorNormalWhite = "#BBBBBB";
			this.CustomColorBrightBlack = "#555555";
			this.CustomColorBrightRed = "#E55253";
			this.CustomColorBrightGreen = "#69F655";
			this.CustomColorBrightYellow = "#FEFB54";
			this.CustomColorBrightBlue = "#5655F6";
			this.CustomColorBrightMagenta = "#E351F9";
			this.CustomColorBrightCyan = "#67FAFB";
			this.CustomColorBrightWhite = "#FFFFFF";
		}

		#region XmlIgnore

		/// <summary>
		/// XmlSerializer writes Encoding only when this returns true, so the value 4 is left out.
		/// The empty setter lets deserialization assign the flag without effect.
		/// </summary>
		[XmlIgnore()]
		public bool EncodingSpecified { get { return this.Encoding != 4; } set { } }
		/// <summary>
		/// The array is written only when ArrayUtils.IsNullOrEmpty reports false.
		/// </summary>
		[XmlIgnore()]
		public bool PortForwardingsSpecified { get { return !ArrayUtils.IsNullOrEmpty(this.PortForwardings); } set { } }

		
		#endregion

		//############################################################################################################
		// Properties
		//############################################################################################################

		#region Properties

		[DefaultValue(true)]
		public bool AutoSetLocaleVariables { get; set; }

		[DefaultValue(0)]
		public int BackgroundTransparency { get; set; }

		[DefaultValue(9600)]
		public int BaudRate { get; set; }

		[DefaultValue(false)]
		public bool BlinkCursor { get; set; }

		[DefaultValue(true)]
		public bool CloseWindowOnDisconnect { get; set; }

		[DefaultValue(ITermCursorType.Underline)]
		public ITermCursorType CursorType { get; set; }

		[DefaultValue("#000000")]
		public string CustomColorBackground { get; set; }

		[DefaultValue("#FFFFFF")]
		public string CustomColorBold { get; set; }

		[DefaultValue("#555555")]
		public string CustomColorBrightBlack { get; set; }

		[DefaultValue("#5655F6")]
		public string CustomColorBrightBlue { get; set; }

		[DefaultValue("#67FAFB")]
		public string CustomColorBrightCyan { get; set; }

		[DefaultValue("#69F655")]
		public string CustomColorBrightGreen { get; set; }

		[DefaultValue("#E351F9")]
		public string CustomColorBrightMagenta { get; set; }

		[DefaultValue("#E55253")]
		public string CustomColorBrightRed { get; set; }

		[DefaultValue("#FFFFFF")]
		public string CustomColorBrightWhite { get; set; }

		[DefaultValue("#FEFB54")]
		public string CustomColorBrightYellow { get; set; }

		[DefaultValue("#BBBBBB")]
		public string CustomColorCursor { get; set; }

		[DefaultValue("#FFFFFF")]
		public string CustomColorCursorText { get; set; }

		[DefaultValue("#BBBBBB")]
		public string CustomColorForeground { get; set; }

		[DefaultValue("#000000")]
		public string CustomColorNormalBlack { get; set; }

		[DefaultValue("#0C1CBB")]
		public string CustomColorNormalBlue { get; set; }

		[DefaultValue("#4EBDBC")]
		public string CustomColorNormalCyan { get; set; }

		[DefaultValue("#51BD23")]
		public string CustomColorNormalGreen { get; set; }

		[DefaultValue("#BD2EBB")]
		public string CustomColorNormalMagenta { get; set; }

		[DefaultValue("#BC221C")]
		public string CustomColorNormalRed { get; set; }

		[DefaultValue("#BBBBBB")]
		public string CustomColorNormalWhite { get; set; }

		[DefaultValue("#BBBB2C")]
		public string CustomColorNormalYellow { get; set; }

		[DefaultValue("#000000")]
		public string CustomColorSelectedText { get; set; }

		[DefaultValue("#B5D5FB")]
		public string CustomColorSelection { get; set; }

		[DefaultValue("")]
		public string CustomCommand { get; set; }

		[DefaultValue(BitsPerByte.cs8)]
		public BitsPerByte DataBits { get; set; }

		[DefaultValue(false)]
		public bool DeleteSendsControlH { get; set; }

		[DefaultValue(false)]
		public bool EnableXTermMouseReporting { get; set; }

		[DefaultValue(4)]
		public uint Encoding { get; set; }

		[DefaultValue(true)]
		public bool FontAntiAliased { get; set; }

		[DefaultValue("Monaco")]
		public string FontName { get; set; }

		[DefaultValue(12)]
		public int FontSize { get; set; }

		[DefaultValue(0)]
		public int IdleCode { get; set; }

		[DefaultValue("")]
		public string LogDirectory { get; set; }

		[DefaultValue(false)]
		public bool LogSessions { get; set; }

		[DefaultValue(true)]
		public bool NonAsciiFontAntiAliased { get; set; }

		[DefaultValue("Monaco")]
		public string NonAsciiFontName { get; set; }

		[DefaultValue(12)]
		public int NonAsciiFontSize { get; set; }

		[DefaultValue(ITermOptionKeyType.Normal)]
		public ITermOptionKeyType OptionLeft { get; set; }

		[DefaultValue(ITermOptionKeyType.Normal)]
		public ITermOptionKeyType OptionRight { get; set; }

		/// <summary>
		/// The plain value is never serialized, only SafePassword, which holds the output of
		/// EncryptBasic.
		/// </summary>
		[XmlIgnore()]
		public string Password
		{
			get
			{
				if (string.IsNullOrEmpty(this.SafePassword))
				{
					return string.Empty;
				}
				else
				{
					return Managers.EncryptionManager.DecryptBasic(this.SafePassword, GetPasswordStorageKey());
				}
			}
			set
			{
				// Null and empty both store an empty SafePassword, which its DefaultValue then
				// keeps out of the XML; the getter turns that back into an empty string.
				if (string.IsNullOrEmpty(value) == true)
				{
					this.SafePassword = string.Empty;
				}
				else
				{
					this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, GetPasswordStorageKey());
				}
			}
		}

		/// <summary>
		/// This has no DefaultValue attribute, so PortForwardingsSpecified alone decides whether it
		/// is written.
		/// </summary>
		public string[] PortForwardings { get; set; }

		[DefaultValue("")]
		public string PortName { get; set; }

		[DefaultValue("")]
		public string PrivateKeyFileName { get; set; }

		/// <summary>
		/// This uses the same scheme and the same storage key as Password, backed by
		/// SafePrivateKeyPassPhrase. Example: setting "k" stores EncryptBasic("k", key), reading
		/// decrypts that with the key returned at the time, and setting null or "" stores an empty
		/// string that reads back as "".
		/// </summary>
		[XmlIgnore()]
		public string PrivateKeyPassPhrase
		{
			get
			{
				if (string.IsNullOrEmpty(this.SafePrivateKeyPassPhrase))
				{
					return string.Empty;
				}
				else
				{
					return Managers.EncryptionManager.DecryptBasic(this.SafePrivateKeyPassPhrase, GetPasswordStorageKey());
				}
			}
			set
			{
				if (string.IsNullOrEmpty(value) == true)
				{
					this.SafePrivateKeyPassPhrase = string.Empty;
				}
				else
				{
					this.SafePrivateKeyPassPhrase = Managers.EncryptionManager.EncryptBasic(value, GetPasswordStorageKey());
				}
			}
		}

		[DefaultValue(PrivateKeyType.NoKey)]
		public PrivateKeyType PrivateKeyType { get; set; }

		[DefaultValue(ITermProtocolType.Command)]
		public ITermProtocolType ProtocolType { get; set; }

		/// <summary>
		/// SafePassword and SafePrivateKeyPassPhrase are the serialized forms. Assigning them
		/// directly skips encryption, and the getters pass any non-empty value to DecryptBasic as
		/// it is.
		/// </summary>
		[DefaultValue("")]
		public string SafePassword { get; set; }

		[DefaultValue("")]
		public string SafePrivateKeyPassPhrase { get; set; }

		[DefaultValue(1000)]
		public int ScrollbackLines { get; set; }

		[DefaultValue(false)]
		public bool SendIdleCode { get; set; }

		[DefaultValue(false)]
		public bool SetBaudRate { get; set; }

		[DefaultValue(false)]
		public bool SetDataBits { get; set; }

		[DefaultValue(false)]
		public bool SilenceBell { get; set; }

		[DefaultValue(true)]
		public bool SmartCursorColor { get; set; }

		[DefaultValue(false)]
		public bool SshAgentForwarding { get; set; }

		[DefaultValue(false)]
		public bool SshX11Forwarding { get; set; }

		[DefaultValue("xterm")]
		public string TerminalName { get; set; }

		[DefaultValue(false)]
		public bool UnlimitedScrollback { get; set; }
		
		[DefaultValue("")]
		public string UserName { get; set; }

		#endregion

		//############################################################################################################
		// Functions
		//############################################################################################################

		#region Functions

		public ITermConnection CloneProject()
		{
			// MemberwiseClone makes a shallow copy, so the PortForwardings array is shared between
			// the clone and the original.
			ITermConnection ret = this.MemberwiseClone() as ITermConnection;
			return ret;
		}

		/// <summary>
		/// This applies the password only for ConnectionType.Iterm with a non-null password. An
		/// empty string is accepted and clears SafePassword; any other case returns false and
		/// leaves the object unchanged.
		/// </summary>
		protected internal override bool ConvertFrom(Connection connection, ConnectionType inputType, string dataSourceName, string password)
		{
			if (inputType == ConnectionType.Iterm && password != null)
			{
				this.Password = password;
				return true;
			}

			return false;
		}

		/// <summary>
		/// This uses the same gate as ConvertFrom but for the user name, which is stored
		/// unencrypted. For example, (Iterm, "") sets UserName to empty and returns true, while
		/// (Iterm, null) or any other type returns false and leaves UserName as it is.
		/// </summary>
		protected internal override bool ConvertUserNameFrom(Connection connection, ConnectionType inputType, string dataSourceName, string userName)
		{
			if (inputType == ConnectionType.Iterm && userName != null)
			{
				this.UserName = userName;
				return true;
			}

			return false;
		}

		/// <summary>
		/// All four encrypt and decrypt calls in this class use this key. Because it is static and
		/// constant, every instance shares it.
		/// </summary>
		private static string GetPasswordStorageKey()
		{
			return "<password-storage-key>";
		}

		#endregion
	}
}
