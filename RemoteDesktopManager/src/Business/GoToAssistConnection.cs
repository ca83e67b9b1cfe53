/*
 * Stores GoToAssist connection settings on top of BaseConnection. Only SafePassword, the encrypted
 * form, reaches XML; Password encrypts on set and decrypts on get, passing the same fixed key from
 * Key() to both calls.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Serializable]
	public class GoToAssistConnection : BaseConnection
	{
		public GoToAssistConnection()
		{
			this.Email = string.Empty;
			this.Password = string.Empty;
			this.MachineName = string.Empty;
			this.MachineUuid = string.Empty;
			this.CompanyName = string.Empty;
			this.CompanyId = string.Empty;
		}

		[DefaultValue("")]
		public string CompanyId { get; set; }
		[DefaultValue("")]
		public string CompanyName { get; set; }
		[DefaultValue("")]
		public string Email { get; set; }
		[DefaultValue("")]
		public string MachineName { get; set; }
		[DefaultValue("")]
		public string MachineUuid { get; set; }
		[DefaultValue(GoToAssistOpenSessionModes.NewSession)]
		public GoToAssistOpenSessionModes OpenSessionMode { get; set; }

		[XmlIgnore]
		public string Password {
			get {
				// A null or empty SafePassword reads as empty without calling the decryptor.
				if (string.IsNullOrEmpty(this.SafePassword) == true) { return string.Empty; }
				return Managers.EncryptionManager.DecryptBasic(this.SafePassword, Key());
			}
			set {
				// Null or empty input clears SafePassword instead of being encrypted, so an empty
				// password stays empty in both directions.
				if (string.IsNullOrEmpty(value) == true) {
					this.SafePassword = string.Empty;
					return;
				}

				this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, Key());
			}
		}

		[DefaultValue("")]
		public string SafePassword { get; set; }

		public GoToAssistConnection Clone()
		{
			// MemberwiseClone makes a shallow copy, so reference-type fields, including any from
			// BaseConnection, point to the same objects as the original.
			var c = this.MemberwiseClone() as GoToAssistConnection;

			return c;
		}

		private static string Key()
		{
			return "GoToAssit";
		}
	}
}
