using System;
using System.Linq;
using Foundation;

namespace Client.Scaffolds
{
	public partial class TerminalConnectionModel : NSObject
	{
		/// <summary>
		/// Exported under the Objective-C selector automaticallyNotifiesObserversForKey:, so the
		/// KVO runtime can call this as a class method for a key. Returning false stops automatic
		/// will-change and did-change notifications for that key. Observers then hear of a change
		/// only when the change is announced explicitly. Returning true keeps the default automatic
		/// notification.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// The static list is read once into a local. A null list counts as empty, so every key
			// then falls through to the switch below.
			string[] excludedProperties = TerminalConnectionModel.ExcludedProperties;
			// LINQ Contains compares strings with the default equality, which is ordinal and
			// case-sensitive. A null key is compared like any other value and does not throw here.
			if ((excludedProperties != null) && excludedProperties.Contains(key))
			{
				// An excluded key is decided here, before the switch. Being excluded and also
				// listed below gives the same false result, so a duplicate across both lists does
				// no harm.
				return false;
			}
			// A string switch matches exactly and is case-sensitive. A null key matches none of
			// the cases and falls through to the final return.
			switch(key)
			{
			// Each label must equal the key string used for KVO, character for character, and the
			// list mixes PascalCase and camelCase names. For example, "Hostname" matches this list
			// and returns false, while "hostname" matches no label and ends at the final return
			// true.
			case "Anywhere":
			case "AnywherePassword":
			case "AnywhereUsername":
			case "AppendLog":
			case "CredentialId":
			case "CurrentHostPort":
			case "CurrentPassword":
			case "CurrentUsername":
			case "CustomCommand":
			case "CustomPassword":
			case "CustomPasswordAware":
			case "CustomUserName":
			case "CustomUserNameSudo":
			case "CustomUserNameSudoAware":
			case "CustomUserNameSudoCommand":
			case "CustomWorkingDirectory":
			case "Data":
			case "DataSource":
			case "DisplayAllEnvironment":
			case "Domain":
			case "DynamicTabIndexes":
			case "EndOfLine":
			case "EntryID":
			case "Environment":
			case "EventID":
			case "ForwardAgent":
			case "GatewayCredentialID":
			case "GatewayEnabled":
			case "GatewayHostname":
			case "GatewayIsCredentialReferenced":
			case "GatewayPassword":
			case "GatewayPort":
			case "GatewayUsagePolicy":
			case "GatewayUsername":
			case "GridViewRectangle":
			case "HasCustomSettings":
			case "Hostname":
			case "ImageIndex":
			case "ImageName":
			case "InheritAll":
			case "InheritCredentials":
			case "InheritDataSourceConnection":
			case "InheritEnvironmentVariables":
			case "InheritGroup":
			case "InheritMetaInformation":
			case "InheritPostExecutionScript":
			case "InheritPreExecutionScript":
			case "InheritSecondaryCredentials":
			case "InheritSettings":
			case "InheritSharedUserFile":
			case "InheritSharingGroup":
			case "InheritSoftwareProductSettings":
			case "InheritSshSettings":
			case "InheritSshTunnels":
			case "InheritTemplate":
			case "InheritTerminalMetaInformation":
			case "InheritTicketInformation":
			case "InheritTimeLog":
			case "IsCredentialReferenced":
			case "IsFavorite":
			case "IsOpened":
			case "IsPeeked":
			case "IsQuickConnect":
			case "IsSelected":
			case "IsStartupConnection":
			case "IsTemplate":
			case "KeyFile":
			case "MachineName":
			case "OpenPasswordList":
			case "Overridden":
			case "Password":
			case "PasswordConverter":
			case "PasswordGUIDToUrl":
			case "PasswordGUIDToUrlDecodedValue":
			case "PasswordGUIDToUrlEnabled":
			case "PasswordGUIDToUrlMigrated":
			case "PasswordProfileID":
			case "PasswordToken":
			case "PasswordToUrl":
			case "PasswordToUrlDataSourceId":
			case "PasswordToUrlDecodedValue":
			case "PathIcons16x16":
			case "Port":
			case "PostExecutionScript":
			case "PostExecutionScriptIsCredentialReferenced":
			case "PostExecutionScriptUsagePolicy":
			case "PreExecutionScript":
			case "PreExecutionScriptIsCredentialReferenced":
			case "PreExecutionScriptUsagePolicy":
			case "PreventClearRegistry":
			case "QuickConnectType":
			case "SecondaryHostname":
			case "SecondaryPassword":
			case "SecondaryUsername":
			case "ServerTime":
			case "ShellProfileID":
			case "ShortcutKey":
			case "SshAllowAgentForwarding":
			case "SshAllowAnyHostKey":
			case "SshBindAddress":
			case "SshBindPort":
			case "SshCipher":
			case "SshExportedGSSAPIKeyExchangeKey":
			case "SshKeepAlive":
			case "SshProxyCredentialGuid":
			case "SubImageIndex":
			case "TabIndex":
			case "TabIndexWhenDocked":
			case "TabIndexWhenPopOut":
			case "TelnetPasswordPrompt":
			case "TelnetRegularExpression":
			case "TelnetUsernamePrompt":
			case "TicketExpiration":
			case "TicketLastContact":
			case "TicketNumber":
			case "TicketStartTime":
			case "UseLocalCommand":
			case "UsePasswordManagerUrl":
			case "UsePreferedShell":
			case "UseSpecificUser":
			case "UserControlTypeName":
			case "Username":
			case "UsernameConverter":
			case "UsernameGUIDToUrl":
			case "UsernameGUIDToUrlDecodedValue":
			case "UsernameGUIDToUrlEnabled":
			case "UsernameGUIDToUrlMigrated":
			case "UsernameToken":
			case "WebDriver":
			case "WebDriverCredentialGUID":
			case "WebDriverIsCredentialReferenced":
			case "WebDriverPassword":
			case "WebDriverUsagePolicy":
			case "WebDriverUsername":
			// The lower-camel-case keys from here on follow the same rule as the keys above. Their
			// first letter must be lowercase exactly as written for a label to match.
			case "acceptResizeRequestsFromServer":
			case "afterConnectMacroDelay":
			case "afterConnectMacroEnterAfterCommand":
			case "allowAgentForwarding":
			case "alwaysAcceptFingerprint":
			case "alwaysAskForPassword":
			case "answerback":
			case "beforeDisconnectMacroDelay":
			case "beforeDisconnectMacroEnterAfterCommand":
			case "closeOnDisconnect":
			case "colorANSIBlack":
			case "colorANSIBlackBold":
			case "colorANSIBlue":
			case "colorANSIBlueBold":
			case "colorANSICyan":
			case "colorANSICyanBold":
			case "colorANSIGreen":
			case "colorANSIGreenBold":
			case "colorANSIMagenta":
			case "colorANSIMagentaBold":
			case "colorANSIRed":
			case "colorANSIRedBold":
			case "colorANSIWhite":
			case "publicKeyComment":
			case "publicKeyValue":
			case "reconnectDelay":
			case "remoteCommand":
			case "remoteMonitoringInterval":
			case "safePassword":
			case "safePrivateKeyData":
			case "safePrivateKeyPassPhrase":
			case "safeProxyPassword":
			case "safePublicKeyValue":
			case "safeSmartcardPin":
			case "safeSSHGatewayPassword":
			case "safeSSHGatewayPrivateKeyData":
			case "safeSSHGatewayPrivateKeyPassPhrase":
			case "safeSSHGatewayPublicKeyValue":
			case "serialDataBits":
			case "serialLine":
			case "serialSpeed":
			case "serialStopBits":
			case "sFTPStartingLocation":
			case "showFilesInTreeView":
			case "showHiddenFiles":
			case "showLogs":
			case "silentMode":
			case "skipEnvironmentVariableSetup":
			case "smartcardPin":
			case "sshAlgorithmCipherList":
			case "sshAlgorithmHostKeyList":
				// Every label above falls through to this single return. Adding a key to the list,
				// or removing one, only means adding or deleting its case line.
				return false;
			}
			// Any key that is neither excluded nor listed keeps automatic KVO notification. This
			// includes a null key and any spelling that differs from a label only in case.
			return true;
		}
	}
}
