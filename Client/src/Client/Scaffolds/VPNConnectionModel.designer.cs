using System;

namespace Client.Scaffolds
{
	public partial class VPNConnectionModel : global::Foundation.NSObject {
		[global::Foundation.Export ("ignoreErrorCode")]
		public bool IgnoreErrorCode {
			get { return _VPNConnectionModel == null ? (bool) false : _VPNConnectionModel.IgnoreErrorCode; }
			set {
				if (this._VPNConnectionModel.IgnoreErrorCode != value){
					this.WillChangeValue ("ignoreErrorCode");
					this._VPNConnectionModel.IgnoreErrorCode = value;
					this.DidChangeValue ("ignoreErrorCode");
					OnPropertyChanged ("IgnoreErrorCode");
				}
			}
		}
		[global::Foundation.Export ("isAfterConnectCommandEnabled")]
		public bool IsAfterConnectCommandEnabled {
			get { return _VPNConnectionModel == null ? (bool) false : _VPNConnectionModel.IsAfterConnectCommandEnabled; }
			set {
				if (this._VPNConnectionModel.IsAfterConnectCommandEnabled != value){
					this.WillChangeValue ("isAfterConnectCommandEnabled");
					this._VPNConnectionModel.IsAfterConnectCommandEnabled = value;
					this.DidChangeValue ("isAfterConnectCommandEnabled");
					OnPropertyChanged ("IsAfterConnectCommandEnabled");
				}
			}
		}
		[global::Foundation.Export ("isBeforeDisconnectCommandEnabled")]
		public bool IsBeforeDisconnectCommandEnabled {
			get { return _VPNConnectionModel == null ? (bool) false : _VPNConnectionModel.IsBeforeDisconnectCommandEnabled; }
			set {
				if (this._VPNConnectionModel.IsBeforeDisconnectCommandEnabled != value){
					this.WillChangeValue ("isBeforeDisconnectCommandEnabled");
					this._VPNConnectionModel.IsBeforeDisconnectCommandEnabled = value;
					this.DidChangeValue ("isBeforeDisconnectCommandEnabled");
					OnPropertyChanged ("IsBeforeDisconnectCommandEnabled");
				}
			}
		}
		[global::Foundation.Export ("isCompressed")]
		public bool IsCompressed {
			get { return _VPNConnectionModel == null ? (bool) false : _VPNConnectionModel.IsCompressed; }
			set {
				if (this._VPNConnectionModel.IsCompressed != value){
					this.WillChangeValue ("isCompressed");
					this._VPNConnectionModel.IsCompressed = value;
					this.DidChangeValue ("isCompressed");
					OnPropertyChanged ("IsCompressed");
				}
			}
		}
		[global::Foundation.Export ("microsoftVPNPresharedKey")]
		public string MicrosoftVPNPresharedKey {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.MicrosoftVPNPresharedKey ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.MicrosoftVPNPresharedKey != value){
					this.WillChangeValue ("microsoftVPNPresharedKey");
					this._VPNConnectionModel.MicrosoftVPNPresharedKey = value;
					this.DidChangeValue ("microsoftVPNPresharedKey");
					OnPropertyChanged ("MicrosoftVPNPresharedKey");
				}
			}
		}
		[global::Foundation.Export ("microsoftVPNSafePresharedKey")]
		public string MicrosoftVPNSafePresharedKey {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.MicrosoftVPNSafePresharedKey ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.MicrosoftVPNSafePresharedKey != value){
					this.WillChangeValue ("microsoftVPNSafePresharedKey");
					this._VPNConnectionModel.MicrosoftVPNSafePresharedKey = value;
					this.DidChangeValue ("microsoftVPNSafePresharedKey");
					OnPropertyChanged ("MicrosoftVPNSafePresharedKey");
				}
			}
		}
		[global::Foundation.Export ("microsoftVPNServerAddress")]
		public string MicrosoftVPNServerAddress {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.MicrosoftVPNServerAddress ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.MicrosoftVPNServerAddress != value){
					this.WillChangeValue ("microsoftVPNServerAddress");
					this._VPNConnectionModel.MicrosoftVPNServerAddress = value;
					this.DidChangeValue ("microsoftVPNServerAddress");
					OnPropertyChanged ("MicrosoftVPNServerAddress");
				}
			}
		}
		[global::Foundation.Export ("name")]
		public string Name {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.Name ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.Name != value){
					this.WillChangeValue ("name");
					this._VPNConnectionModel.Name = value;
					this.DidChangeValue ("name");
					OnPropertyChanged ("Name");
				}
			}
		}
		[global::Foundation.Export ("openArguments")]
		public string OpenArguments {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.OpenArguments ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.OpenArguments != value){
					this.WillChangeValue ("openArguments");
					this._VPNConnectionModel.OpenArguments = value;
					this.DidChangeValue ("openArguments");
					OnPropertyChanged ("OpenArguments");
				}
			}
		}
		[global::Foundation.Export ("overrideParent")]
		public bool OverrideParent {
			get { return _VPNConnectionModel == null ? (bool) false : _VPNConnectionModel.OverrideParent; }
			set {
				if (this._VPNConnectionModel.OverrideParent != value){
					this.WillChangeValue ("overrideParent");
					this._VPNConnectionModel.OverrideParent = value;
					this.DidChangeValue ("overrideParent");
					OnPropertyChanged ("OverrideParent");
				}
			}
		}
		[global::Foundation.Export ("overrideVisibility")]
		public bool OverrideVisibility {
			get { return _VPNConnectionModel == null ? (bool) false : _VPNConnectionModel.OverrideVisibility; }
			set {
				if (this._VPNConnectionModel.OverrideVisibility != value){
					this.WillChangeValue ("overrideVisibility");
					this._VPNConnectionModel.OverrideVisibility = value;
					this.DidChangeValue ("overrideVisibility");
					OnPropertyChanged ("OverrideVisibility");
				}
			}
		}
		[global::Foundation.Export ("passphrase")]
		public string Passphrase {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.Passphrase ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.Passphrase != value){
					this.WillChangeValue ("passphrase");
					this._VPNConnectionModel.Passphrase = value;
					this.DidChangeValue ("passphrase");
					OnPropertyChanged ("Passphrase");
				}
			}
		}
		[global::Foundation.Export ("password")]
		public string Password {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.Password ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.Password != value){
					this.WillChangeValue ("password");
					this._VPNConnectionModel.Password = value;
					this.DidChangeValue ("password");
					OnPropertyChanged ("Password");
				}
			}
		}
		[global::Foundation.Export ("personalConnectionID")]
		public string PersonalConnectionID {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.PersonalConnectionID ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.PersonalConnectionID != value){
					this.WillChangeValue ("personalConnectionID");
					this._VPNConnectionModel.PersonalConnectionID = value;
					this.DidChangeValue ("personalConnectionID");
					OnPropertyChanged ("PersonalConnectionID");
				}
			}
		}
		[global::Foundation.Export ("phonebook")]
		public string Phonebook {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.Phonebook ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.Phonebook != value){
					this.WillChangeValue ("phonebook");
					this._VPNConnectionModel.Phonebook = value;
					this.DidChangeValue ("phonebook");
					OnPropertyChanged ("Phonebook");
				}
			}
		}
		[global::Foundation.Export ("phonebookConnectionID")]
		public string PhonebookConnectionID {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.PhonebookConnectionID ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.PhonebookConnectionID != value){
					this.WillChangeValue ("phonebookConnectionID");
					this._VPNConnectionModel.PhonebookConnectionID = value;
					this.DidChangeValue ("phonebookConnectionID");
					OnPropertyChanged ("PhonebookConnectionID");
				}
			}
		}
		[global::Foundation.Export ("phonebookEmbedded")]
		public string PhonebookEmbedded {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.PhonebookEmbedded ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.PhonebookEmbedded != value){
					this.WillChangeValue ("phonebookEmbedded");
					this._VPNConnectionModel.PhonebookEmbedded = value;
					this.DidChangeValue ("phonebookEmbedded");
					OnPropertyChanged ("PhonebookEmbedded");
				}
			}
		}
		[global::Foundation.Export ("phonebookEmbeddedData")]
		public string PhonebookEmbeddedData {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.PhonebookEmbeddedData ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.PhonebookEmbeddedData != value){
					this.WillChangeValue ("phonebookEmbeddedData");
					this._VPNConnectionModel.PhonebookEmbeddedData = value;
					this.DidChangeValue ("phonebookEmbeddedData");
					OnPropertyChanged ("PhonebookEmbeddedData");
				}
			}
		}
		[global::Foundation.Export ("pingCustomHost")]
		public string PingCustomHost {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.PingCustomHost ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.PingCustomHost != value){
					this.WillChangeValue ("pingCustomHost");
					this._VPNConnectionModel.PingCustomHost = value;
					this.DidChangeValue ("pingCustomHost");
					OnPropertyChanged ("PingCustomHost");
				}
			}
		}
		[global::Foundation.Export ("pingCustomPort")]
		public int PingCustomPort {
			get { return _VPNConnectionModel == null ? (int) 0 : _VPNConnectionModel.PingCustomPort; }
			set {
				if (this._VPNConnectionModel.PingCustomPort != value){
					this.WillChangeValue ("pingCustomPort");
					this._VPNConnectionModel.PingCustomPort = value;
					this.DidChangeValue ("pingCustomPort");
					OnPropertyChanged ("PingCustomPort");
				}
			}
		}
		[global::Foundation.Export ("privateVaultSearchString")]
		public string PrivateVaultSearchString {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.PrivateVaultSearchString ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.PrivateVaultSearchString != value){
					this.WillChangeValue ("privateVaultSearchString");
					this._VPNConnectionModel.PrivateVaultSearchString = value;
					this.DidChangeValue ("privateVaultSearchString");
					OnPropertyChanged ("PrivateVaultSearchString");
				}
			}
		}
		[global::Foundation.Export ("rasPhoneNumber")]
		public string RasPhoneNumber {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.RasPhoneNumber ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.RasPhoneNumber != value){
					this.WillChangeValue ("rasPhoneNumber");
					this._VPNConnectionModel.RasPhoneNumber = value;
					this.DidChangeValue ("rasPhoneNumber");
					OnPropertyChanged ("RasPhoneNumber");
				}
			}
		}
		[global::Foundation.Export ("runRoutesInBatch")]
		public bool RunRoutesInBatch {
			get { return _VPNConnectionModel == null ? (bool) false : _VPNConnectionModel.RunRoutesInBatch; }
			set {
				if (this._VPNConnectionModel.RunRoutesInBatch != value){
					this.WillChangeValue ("runRoutesInBatch");
					this._VPNConnectionModel.RunRoutesInBatch = value;
					this.DidChangeValue ("runRoutesInBatch");
					OnPropertyChanged ("RunRoutesInBatch");
				}
			}
		}
		[global::Foundation.Export ("safeSecret")]
		public string SafeSecret {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.SafeSecret ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.SafeSecret != value){
					this.WillChangeValue ("safeSecret");
					this._VPNConnectionModel.SafeSecret = value;
					this.DidChangeValue ("safeSecret");
					OnPropertyChanged ("SafeSecret");
				}
			}
		}
		[global::Foundation.Export ("safeSonicPassword")]
		public string SafeSonicPassword {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.SafeSonicPassword ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.SafeSonicPassword != value){
					this.WillChangeValue ("safeSonicPassword");
					this._VPNConnectionModel.SafeSonicPassword = value;
					this.DidChangeValue ("safeSonicPassword");
					OnPropertyChanged ("SafeSonicPassword");
				}
			}
		}
		[global::Foundation.Export ("secret")]
		public string Secret {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.Secret ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.Secret != value){
					this.WillChangeValue ("secret");
					this._VPNConnectionModel.Secret = value;
					this.DidChangeValue ("secret");
					OnPropertyChanged ("Secret");
				}
			}
		}
		[global::Foundation.Export ("secureGatewayOpenedConnectionID")]
		public string SecureGatewayOpenedConnectionID {
			get { return _VPNConnectionModel == null ? (string) null : _VPNConnectionModel.SecureGatewayOpenedConnectionID ??  String.Empty; }
			set {
				if (this._VPNConnectionModel.SecureGatewayOpenedConnectionID != value){
					this.WillChangeValue ("secureGatewayOpenedConnectionID");
					this._VPNConnectionModel.SecureGatewayOpenedConnectionID = value;
					this.DidChangeValue ("secureGatewayOpenedConnectionID");
					OnPropertyChanged ("SecureGatewayOpenedConnectionID");
				}
			}
		}
		[global::Foundation.Export ("sendCredentialsThroughKeystrokes")]
		public bool SendCredentialsThroughKeystrokes {
			get { return _VPNConnectionModel == null ? (bool) false : _VPNConnectionModel.SendCredentialsThroughKeystrokes; }
			set {
				if (this._VPNConnectionModel.SendCredentialsThroughKeystrokes != value){
					this.WillChangeValue ("sendCredentialsThroughKeystrokes");
					this._VPNConnectionModel.SendCredentialsThroughKeystrokes = value;
					this.DidChangeValue ("sendCredentialsThroughKeystrokes");
					OnPropertyChanged ("SendCredentialsThroughKeystrokes");
				}
			}
		}
	}
}
