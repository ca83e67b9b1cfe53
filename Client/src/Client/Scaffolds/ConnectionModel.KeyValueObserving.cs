/*
 * Decides, per key, whether Cocoa's key-value observing sends change notifications for this model
 * automatically. Keys in a fixed list, such as "Port", "Password" and the Wayk settings, are opted
 * out, and every other key keeps automatic notifications. For an opted-out key, observers hear of
 * a change only when the class itself wraps the change in WillChangeValue and DidChangeValue
 * calls.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using System.Linq;

namespace Client.Scaffolds
{
	public partial class ConnectionModel : NSObject
	{
		/// <summary>
		/// Keys listed here are opted out before the switch is checked. As initialized the array is
		/// empty, so Contains matches nothing and every key falls through to the switch.
		/// </summary>
		static readonly string[] _observingKeys = new string[0];

		/// <summary>
		/// Exported under the Objective-C selector so the runtime can call this class method when
		/// it decides whether property setters for a key post notifications by themselves.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			if (_observingKeys != null)
				if (_observingKeys.Contains (key))
					return false;

			// Matching uses exact ordinal string comparison, so "Port" returns false but "port"
			// reaches the final return and gets true.
			switch (key) {
			case "ID":
			case "Name":
			case "Path":
			case "Computer":
			case "ComputerName":
			case "GroupIDChoices":
			case "ParentGroupID":
			case "NewParentGroupID":
			case "Username":
			case "Password":
			case "Database":
			case "Token":
			case "Icon":
			case "ConnectionTypeChoices":
			case "ConnectionTypeLabel":
			case "LocalPrinter":
			case "LocalAudioInput":
			case "LocalAudioOutput":
			case "LocalWebcam":
			case "Protocol":
			case "Agent":
			case "MetaInformation":
			case "PreLoginApplication":
			case "PreLoginArguments":
			case "PreLoginSendKeystrokes":
			case "PreLoginCommand":
			case "PreLoginOpenPreLoginWindow":
			case "PreLoginOpenFile":
			case "PreLoginWorkingDirectory":
			case "PostLoginApplication":
			case "PostLoginArguments":
			case "PostLoginSendKeystrokes":
			case "PostLoginCommand":
			case "PreLoginOpenWithSameAsConnectionClose":
			case "PreLoginClosePreLoginWindow":
			case "PostLoginOpenWithSameAsConnectionClose":
			case "PostLoginClosePostLoginWindow":
			case "LocalClipboard":
			case "PrivateKeyID":
			case "QualityManagementModuleChoices":
			case "EncryptionModuleChoices":
			case "TwoFactorAuthenticationModuleChoices":
			case "PreferedCredentialDatasourceChoices":
			case "PreferedEncryptionDatasourceChoices":
			case "PreferedTwoFactorAuthenticationDatasourceChoices":
			case "PreferedCredentialDatasourceLabel":
			case "PreferedEncryptionDatasourceLabel":
			case "PreferedTwoFactorAuthenticationDatasourceLabel":
			case "UseCredentialsFromDefaultCredentialDatasource":
			case "UseEncryptionsFromDefaultEncryptionDatasource":
			case "UseTwoFactorAuthenticationsFromDefaultTwoFactorAuthenticationDatasource":
			case "UseCredentialsFromOtherDataSource":
			case "UseEncryptionsFromOtherDataSource":
			case "UseTwoFactorAuthenticationsFromOtherDataSource":
			case "TestBlob":
			case "Options":
			case "Hostname":
			case "UserID":
			case "KeyPath":
			case "WinRMTransport":
			case "EncryptionKey":
			case "EncryptionField":
			case "Salt":
			case "Address":
			case "Port":
			case "Host":
			case "Url":
			case "Domain":
			case "FolderID":
			case "SRVAddress":
			case "Room":
			case "Audience":
			case "PrivateKeyURL":
			case "PrivateKeyContent":
			case "PrivateKeyFileName":
			case "WaykAddress":
			case "WaykPort":
			case "WaykFileTransferEnabled":
			case "WaykRdpProxied":
			case "WaykRdpProxiedPort":
			case "WaykRdpEnableVirtualChannelGfx":
			case "WaykRdpEnableFileTransfer":
			case "WaykRdpEnableCredsspSupport":
			case "WaykEnableTceSupport":
			case "WaykTceAddress":
			case "WaykTcePort":
			case "WaykUsername":
			case "WaykVault":
			case "WaykEntry":
			case "WaykPassword":
			case "WaykConnectionTypeIndex":
			case "WaykScopeIndex":
			case "WaykRemoteDesktopMode":
			case "ConnectionType":
				return false;
			}

			// Any key not named above, including one this model does not define, keeps automatic
			// notifications.
			return true;
		}
	}
}
