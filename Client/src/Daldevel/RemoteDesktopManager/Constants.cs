using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Names the macOS controllers share: the nib names they load (each its own name, as the string tables do),
    /// the KVO keys of the properties they export (the Export names) and the AppKit bindings they bind.
    /// </summary>
    public static class Constants
    {
        public const string EditAlarmValueView = nameof(EditAlarmValueView);
        public const string EditOtherValueView = nameof(EditOtherValueView);
        public const string EditPortForwardViewController = nameof(EditPortForwardViewController);
        public const string EmailDataEntrySettingsView = nameof(EmailDataEntrySettingsView);
        public const string PasswordSafeCredentialSettingsViewController = nameof(PasswordSafeCredentialSettingsViewController);
        public const string RemoteDesktopConnectionGatewayCredentialsViewController = nameof(RemoteDesktopConnectionGatewayCredentialsViewController);
        public const string RepositoryConnectionSettingsViewController = nameof(RepositoryConnectionSettingsViewController);
        public const string SSHShellSessionTypePreferencesViewController = nameof(SSHShellSessionTypePreferencesViewController);
        public const string VPNLinkVPNSettingsViewController = nameof(VPNLinkVPNSettingsViewController);

        public const string RemoteDesktopConnectionGatewayCredentialsViewController_CanClearPassword = "canClearPassword";
        public const string RemoteDesktopConnectionGatewayCredentialsViewController_CanSavePassword = "canSavePassword";
        public const string RemoteDesktopConnectionGatewayCredentialsViewController_ModelGatewayPassword = "model.gatewayPassword";
        /// <summary>The description the gateway password's keychain item is written with.</summary>
        public const string RemoteDesktopConnectionGatewayCredentialsViewController_CredentialDescription = nameof(RemoteDesktopConnectionGatewayCredentialsViewController_CredentialDescription);
        public const string RemoteDesktopCredentialPropsDialogController_StorePasswordCredential = "storePasswordCredential";
        public const string RemoteDesktopCredentialPropsDialogController_StorePasswordDatabase = "storePasswordDatabase";
        public const string RemoteDesktopCredentialPropsDialogController_StorePasswordLocalMachine = "storePasswordLocalMachine";

        /// <summary>The value binding of a text field, which follows its current text.</summary>
        public const string NSBindingObserveCurrentValue = "value";
        public const string NSEnabledBinding = "enabled";
        /// <summary>The binding of a password field to the options its entry inherits.</summary>
        public const string InheritedOptionsBindingName = "inheritedOptions";
        public static readonly NSString NSValueTransformerBindingOption = AppkitConstants.NSValueTransformerBindingOption;

        /// <summary>The KVO key of an array model's selected object.</summary>
        public const string SelectedObject = "selectedObject";

        /// <summary>The KVO key of a collection item's (and its represented object's) selection state.</summary>
        public const string SelectedKey = "selected";

        /// <summary>The KVO key of a collection item's (and its represented object's) image index.</summary>
        public const string ImageIndexKey = "imageIndex";

        /// <summary>The height a HeaderView fixes for itself.</summary>
        public const int HEADER_VIEW_HEIGHT = 75;

        /// <summary>ScreenConnect stores its invitation e-mail addresses separated by ';'.</summary>
        public const char ScreenConnectEmailSeparator = ';';

        public static readonly string NewLine = Environment.NewLine;
    }
}
