using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// The Proton Pass account of "my account settings": where it is kept, the user, the password and
	/// the extra password (kept encrypted in their Safe* property, as the other accounts' secrets).
	/// </summary>
	public partial class DataSourceUserSettings
	{
		public MyAccountSettingsSaveLocation ProtonPassSaveLocation { get; set; }

		[DefaultValue("")]
		public string ProtonPassUsername { get; set; } = string.Empty;

		public bool ProtonPassKeepPasswordInMemory { get; set; }

		[XmlIgnore]
		public string ProtonPassPassword
		{
			get => Decrypt(this.SafeProtonPassPassword);
			set => this.SafeProtonPassPassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeProtonPassPassword { get; set; } = string.Empty;

		[XmlIgnore]
		public string ProtonPassExtraPassword
		{
			get => Decrypt(this.SafeProtonPassExtraPassword);
			set => this.SafeProtonPassExtraPassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeProtonPassExtraPassword { get; set; } = string.Empty;
	}
}
