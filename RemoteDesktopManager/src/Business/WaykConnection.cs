/*
 * Describes a Wayk remote connection as serializable settings on top of BaseConnection.
 * DefaultValue attributes let XML serialization skip values left at their defaults. The password
 * is stored only in encrypted form: Password is excluded from XML and converts to and from
 * SafePassword through EncryptionManager, using a key read from StringTable, so SafePassword is
 * what gets persisted. Clone makes a shallow copy.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business
{
	[System.SerializableAttribute()]
	public partial class WaykConnection : BaseConnection
	{
		[System.ComponentModel.DefaultValueAttribute("")]
		public string Host { get; set; }
		/// <summary>
		/// The constructor sets DenAddress from StringTable rather than from this literal, and
		/// XmlSerializer writes the value whenever it differs from the literal.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("wss://den.wayk.net")]
		public string DenAddress { get; set; }
		[System.ComponentModel.DefaultValueAttribute("")]
		public string Username { get; set; }
		[System.ComponentModel.DefaultValueAttribute("")]
		public string FriendlyName { get; set; }
		[System.ComponentModel.DefaultValueAttribute("")]
		public string SrdID { get; set; }
		[System.ComponentModel.DefaultValueAttribute(0)]
		public int Port { get; set; }
		[System.ComponentModel.DefaultValueAttribute(20)]
		public int AuthTimeout { get; set; }
		[System.ComponentModel.DefaultValueAttribute(true)]
		public bool UseWaykDen { get; set; }
		[System.ComponentModel.DefaultValueAttribute(false)]
		public bool UseSrdAuthentication { get; set; }
		[System.ComponentModel.DefaultValueAttribute(DefaultBoolean.Default)]
		public DefaultBoolean MacUseOpenGL { get; set; }
		[System.ComponentModel.DefaultValueAttribute(WaykAuthType.Default)]
		public WaykAuthType PreferredAuthType { get; set; }
		[System.ComponentModel.DefaultValueAttribute(WaykDenSource.Default)]
		public WaykDenSource WaykDenSource { get; set; }
		[System.ComponentModel.DefaultValueAttribute(WaykQualityMode.Default)]
		public WaykQualityMode QualityMode { get; set; }

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public string Password
		{
			get
			{
				// An empty SafePassword reads back as an empty string without calling decryption.
				if (string.IsNullOrEmpty(this.SafePassword))
				{
					return string.Empty;
				}
				return Managers.EncryptionManager.DecryptBasic(SafePassword, GetEncryptionKey());
			}
			set
			{
				// Null or empty input clears SafePassword to empty instead of encrypting it, so
				// the getter then returns empty.
				if (string.IsNullOrEmpty(value))
				{
					this.SafePassword = string.Empty;
				}
				else
				{
					this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, GetEncryptionKey());
				}
			}
		}

		[System.ComponentModel.DefaultValueAttribute("")]
		public string SafePassword { get; set; }
		
		[System.ComponentModel.DefaultValueAttribute(false)]
		public bool Scaled { get; set; }
		
		public WaykConnection()
		{
			this.Host = string.Empty;
			this.UseWaykDen = true;
			this.DenAddress = StringTable.Get(817883);
			this.Username = string.Empty;
			this.UseSrdAuthentication = false;
			this.SrdID = string.Empty;
			this.FriendlyName = string.Empty;
			this.AuthTimeout = 20;
		}
		
		public WaykConnection Clone()
		{
			// MemberwiseClone copies fields shallowly, so any reference-type fields, including
			// those inherited from BaseConnection, are shared with the original.
			WaykConnection a = this.MemberwiseClone() as WaykConnection;
			
			return a;
		}				
		
		/// <summary>
		/// The Password getter and setter both use this key, so a stored SafePassword can be
		/// decrypted only with the same key it was encrypted with.
		/// </summary>
		private static string GetEncryptionKey()
		{
			return StringTable.Get(817806);
		}
	}
}
