/*
 * Edits the Telnet settings of a Connection in a GTK form whose widgets are bound from the builder
 * by field name. The constructor wraps the two password entries. LoadSettings then copies
 * Connection.Terminal into the widgets, converting PuTTY settings first when needed.
 * SetControlStates works out which widgets are enabled or visible from the values just loaded.
 * Signal handlers and OptionChanged rerun those rules or update the two port fields as the user
 * edits. SaveInConnection checks the host and the log target, then writes the widget values into
 * the target connection's Terminal, reading combos through the Current* properties; it returns
 * false, having written nothing, when a check fails.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings
{
	/// <summary>
	/// The attribute links this view to NativeTelnetConnectionTypeDescriptor. Through
	/// IOptionChangeAware, OptionChanged receives option changes by name and adjusts the host and
	/// credential fields.
	/// </summary>
	[EditorForTypeDescriptor(typeof(NativeTelnetConnectionTypeDescriptor))]
	public class NativeTelnetConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeAware
	{
		#region Constants

		/// <summary>
		/// A host port equal to this value, or 0, keeps the port button's localized label instead
		/// of showing a number.
		/// </summary>
		private const int DEFAULT_PORT = 23;
		/// <summary>
		/// Plays the same labelling role for the proxy port button that DEFAULT_PORT plays for the
		/// host port button.
		/// </summary>
		private const int DEFAULT_PROXY_PORT = 80;

		/// <summary>
		/// The model column from which every Current* property, and the credential search in
		/// ProxyCredentialConnectionID, reads the typed value of a combo row. It must match the
		/// column the combo fillers store values in.
		/// </summary>
		private const int COMBOBOX_COLUMN_VALUE = 1;

		#endregion

		#region Private Fields

		// Host
		[Builder.ObjectAttribute] private readonly Label lblHost;
		[Builder.ObjectAttribute] private readonly Label lblUserName;
		[Builder.ObjectAttribute] private readonly Label lblPassword;
		/// <summary>
		/// Shows how long ago the password was set. LoadSettings hides it when the loaded password
		/// is empty.
		/// </summary>
		[Builder.ObjectAttribute] private readonly Label lblPasswordAgoValue;
		[Builder.ObjectAttribute] private readonly Entry txtHost;
		[Builder.ObjectAttribute] private readonly Entry txtUserName;
		[Builder.ObjectAttribute] private readonly Entry txtExpectedUserPrompt;
		[Builder.ObjectAttribute] private readonly Entry txtExpectedPasswordPrompt;
		[Builder.ObjectAttribute] private readonly Entry txtOTPPromptString;
		[Builder.ObjectAttribute] private readonly CheckButton chkAlwaysAskPassword;
		[Builder.ObjectAttribute] private readonly Button butPort;
		[Builder.ObjectAttribute] private readonly Button butPortGenerator;
		[Builder.ObjectAttribute] private readonly Button butPasswordGenerator;
		[Builder.ObjectAttribute] private readonly Button butRevealPassword;
		[Builder.ObjectAttribute] private readonly SpinButton sbPasswordDelay;
		/// <summary>
		/// Not bound by the builder attribute. It is built in the constructor around the raw
		/// builder widget and the reveal button, and must exist before LoadSettings assigns its
		/// Password.
		/// </summary>
		private readonly PasswordEntry txtPassword;

		// Macro
		[Builder.ObjectAttribute] private readonly Entry txtCommand1;
		[Builder.ObjectAttribute] private readonly Entry txtCommand2;

		[Builder.ObjectAttribute] private readonly Entry txtCommand3;
		[Builder.ObjectAttribute] private readonly Entry txtCommand4;
		[Builder.ObjectAttribute] private readonly Entry txtCommand5;
		[Builder.ObjectAttribute] private readonly TextView txtMoreCommands;
		[Builder.ObjectAttribute] private readonly CheckButton chkAutomaticEnterAfterCommand;
		[Builder.ObjectAttribute] private readonly Button butHelpTypingMacro;
		[Builder.ObjectAttribute] private readonly SpinButton sbAfterConnectMacroDelay;

		// Proxy
		[Builder.ObjectAttribute] private readonly Grid gridProxy;
		[Builder.ObjectAttribute] private readonly Label lblProxyUserName;
		[Builder.ObjectAttribute] private readonly Label lblProxyPassword;
		[Builder.ObjectAttribute] private readonly Entry txtProxyHost;
		[Builder.ObjectAttribute] private readonly Entry txtProxyUsername;
		[Builder.ObjectAttribute] private readonly Entry txtProxyExcludedHosts;
		[Builder.ObjectAttribute] private readonly Entry txtProxyTelnetCommand;
		[Builder.ObjectAttribute] private readonly ComboBox cbProxyType;
		[Builder.ObjectAttribute] private readonly ComboBox cbPortalCredentialSession;
		[Builder.ObjectAttribute] private readonly ComboBox cbProxyDnsLookup;
		[Builder.ObjectAttribute] private readonly CheckButton chkProxyUseCredentialRepository;
		[Builder.ObjectAttribute] private readonly CheckButton chkConsiderProxyingLocalHostConnections;
		[Builder.ObjectAttribute] private readonly Button butCredentialSession;
		[Builder.ObjectAttribute] private readonly Button butProxyPort;
		[Builder.ObjectAttribute] private readonly Button butProxyPortGenerator;
		[Builder.ObjectAttribute] private readonly Button butRevealProxyPassword;
		/// <summary>
		/// Built in the constructor in the same way as txtPassword, for the same reason:
		/// LoadSettings writes to it.
		/// </summary>
		private readonly PasswordEntry txtProxyPassword;

		// Advanced
		[Builder.ObjectAttribute] private readonly Label lblColumns;
		[Builder.ObjectAttribute] private readonly Label lblRows;
		[Builder.ObjectAttribute] private readonly Entry txtOverrideTerminalType;
		[Builder.ObjectAttribute] private readonly Entry txtDoubleClickDelimiters;
		[Builder.ObjectAttribute] private readonly ComboBox cbEncoding;
		[Builder.ObjectAttribute] private readonly ComboBox cbAutoWrap;
		[Builder.ObjectAttribute] private readonly ComboBox cbLocalEcho;
		[Builder.ObjectAttribute] private readonly ComboBox cbInitialKeypadMode;
		[Builder.ObjectAttribute] private readonly ComboBox cbDisableApplicationKeypadMode;
		[Builder.ObjectAttribute] private readonly ComboBox cbCursorType;
		[Builder.ObjectAttribute] private readonly ComboBox cbCursorBlink;
		[Builder.ObjectAttribute] private readonly ComboBox cbResetScrollOnDisplay;
		[Builder.ObjectAttribute] private readonly ComboBox cbTerminalSize;
		[Builder.ObjectAttribute] private readonly CheckButton chkForceNonDestructiveBackspace;
		[Builder.ObjectAttribute] private readonly CheckButton chkImplicitCarriageReturnInLinefeed;
		[Builder.ObjectAttribute] private readonly CheckButton chkImplicitLinefeedInCarriageReturn;
		[Builder.ObjectAttribute] private readonly CheckButton chkOverrideTerminalType;
		[Builder.ObjectAttribute] private readonly CheckButton chkReturnKeySendsNewLineInsteadOfCarriageReturn;
		[Builder.ObjectAttribute] private readonly SpinButton sbMaxScrollbackLines;
		[Builder.ObjectAttribute] private readonly SpinButton sbColumns;
		[Builder.ObjectAttribute] private readonly SpinButton sbRows;
		[Builder.ObjectAttribute] private readonly ComboBox cbCursorKeyMode;
		[Builder.ObjectAttribute] private readonly ComboBox cbBackspaceKeyMode;
		[Builder.ObjectAttribute] private readonly ComboBox cbHomeEndKeyMode;
		[Builder.ObjectAttribute] private readonly ComboBox cbFunctionKeysMode;

		// Terminal Logging
		[Builder.ObjectAttribute] private readonly Label lblLogFilename;
		[Builder.ObjectAttribute] private readonly Label lblLogPath;
		[Builder.ObjectAttribute] private readonly Label lblLogMode;
		[Builder.ObjectAttribute] private readonly Label lblLogOverwriteMode;
		[Builder.ObjectAttribute] private readonly Entry txtLogFileName;
		[Builder.ObjectAttribute] private readonly Entry txtLogPath;
		[Builder.ObjectAttribute] private readonly ComboBox cbLogPathType;
		[Builder.ObjectAttribute] private readonly ComboBox cbLogMode;
		[Builder.ObjectAttribute] private readonly ComboBox cbLogOverwriteMode;
		[Builder.ObjectAttribute] private readonly CheckButton chkEnableLogging;
		[Builder.ObjectAttribute] private readonly Button butBrowseLogPath;

		//Miscellaneous
		[Builder.ObjectAttribute] private readonly SpinButton sbVerbose;
		[Builder.ObjectAttribute] private readonly Label lblPingString;
		[Builder.ObjectAttribute] private readonly Entry txtPingCharacter;
		[Builder.ObjectAttribute] private readonly ComboBox cbInternetProtocol;
		[Builder.ObjectAttribute] private readonly ComboBox cbDisplayErrorMessages;
		[Builder.ObjectAttribute] private readonly ComboBox cbIgnoreSubstituteCharacter;
		[Builder.ObjectAttribute] private readonly CheckButton chkCloseOnDisconnectOrError;
		[Builder.ObjectAttribute] private readonly CheckButton chkEnableTCPKeepalives;
		[Builder.ObjectAttribute] private readonly SpinButton sbPingInterval;

		/// <summary>
		/// The host port is kept here and not in any widget, because the port button only shows it
		/// as a label. The selection dialog and the generator update it, and SaveInConnection
		/// writes it as HostPort.
		/// </summary>
		private int port;
		/// <summary>
		/// The proxy port, handled like port. It is saved as 0 whenever the proxy type is None.
		/// </summary>
		private int portProxy;

		#endregion

		#region Constructors

		/// <summary>
		/// The order matters: the password wrappers first, then LoadSettings to fill every widget,
		/// then SetControlStates, which reads the checkbox and combo states that LoadSettings has
		/// just set.
		/// </summary>
		public NativeTelnetConnectionSettingsView(Connection connection, ConnectionEditMode connectionEditMode)
			: base(connection, connectionEditMode)
		{
			var passwordVisibilityButton = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassword"));
			// Each PasswordEntry is paired with the reveal button fetched under the same builder
			// name that the visibility wrapper uses.
			txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butRevealPassword") as Button) { TouchConnection = Connection };

			var passwordStrengthEntry = new PasswordStrengthEntry(Builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);

			var proxyPasswordVisibilityButton = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealProxyPassword"));
			txtProxyPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtProxyPassword"), Builder.GetObject("butRevealProxyPassword") as Button) { TouchConnection = Connection };

			LoadSettings();
			// Called directly here, since the combo Changed handlers only cover later edits.
			SetControlStates();
		}

		#endregion

		#region Private Properties

		/// <summary>
		/// Every Current* property follows this pattern: cast the value in the active row's value
		/// column to the enum, or return a fixed fallback when no row is active. Callers therefore
		/// always get a usable value, even from an unselected combo.
		/// </summary>
		private TelnetTerminalProxyType CurrentProxyType
		{
			get
			{
				if (cbProxyType.GetActiveIter(out var iter))
				{
					return (TelnetTerminalProxyType)cbProxyType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return TelnetTerminalProxyType.None;
			}
		}

		/// <summary>
		/// The value is read with an as cast. This yields null when nothing is selected, and also
		/// when the active row holds something other than a Connection.
		/// </summary>
		private Connection CurrentPortalCredentialSession
		{
			get
			{
				if (cbPortalCredentialSession.GetActiveIter(out var iter))
				{
					return cbPortalCredentialSession.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
				}

				return null;
			}
		}

		private TelnetTerminalDnsLookupType CurrentProxyDnsLookup
		{
			get
			{
				if (cbProxyDnsLookup.GetActiveIter(out var iter))
				{
					return (TelnetTerminalDnsLookupType)cbProxyDnsLookup.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return TelnetTerminalDnsLookupType.Local;
			}
		}

		private TerminalEncoding CurrentEncoding
		{
			get
			{
				if (cbEncoding.GetActiveIter(out var iter))
				{
					return (TerminalEncoding)cbEncoding.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return TerminalEncoding.Utf8;
			}
		}

		private TerminalAutoWrap CurrentAutoWrap
		{
			get
			{
				if (cbAutoWrap.GetActiveIter(out var iter))
				{
					return (TerminalAutoWrap)cbAutoWrap.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return TerminalAutoWrap.Default;
			}
		}

		private TerminalLocalEcho CurrentLocalEcho
		{
			get
			{
				if (cbLocalEcho.GetActiveIter(out var iter))
				{
					return (TerminalLocalEcho)cbLocalEcho.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return TerminalLocalEcho.Default;
			}
		}

		private TerminalKeypadMode CurrentInitialKeypadMode
		{
			get
			{
				if (cbInitialKeypadMode.GetActiveIter(out var iter))
				{
					return (TerminalKeypadMode)cbInitialKeypadMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return TerminalKeypadMode.Nethack;
			}
		}

		private DefaultBoolean CurrentDisableApplicationKeypadMode
		{
			get
			{
				if (cbDisableApplicationKeypadMode.GetActiveIter(out var iter))
				{
					return (DefaultBoolean)cbDisableApplicationKeypadMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return DefaultBoolean.Default;
			}
		}

		private TerminalCursorType CurrentCursorType
		{
			get
			{
				if (cbCursorType.GetActiveIter(out var iter))
				{
					return (TerminalCursorType)cbCursorType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return TerminalCursorType.Default;
			}
		}

		private TerminalCursorBlink CurrentCursorBlink
		{
			get
			{
				if (cbCursorBlink.GetActiveIter(out var iter))
				{
					return (TerminalCursorBlink)cbCursorBlink.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return TerminalCursorBlink.None;
			}
		}

		private DefaultBoolean CurrentResetScrollOnDisplay
		{
			get
			{
				if (cbResetScrollOnDisplay.GetActiveIter(out var iter))
				{
					return (DefaultBoolean)cbResetScrollOnDisplay.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return DefaultBoolean.Default;
			}
		}

		private TerminalSize CurrentTerminalSize
		{
			get
			{
				if (cbTerminalSize.GetActiveIter(out var iter))
				{
					return (TerminalSize)cbTerminalSize.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return TerminalSize.Default;
			}
		}

		private TerminalCursorKeyMode CurrentCursorKeyMode
		{
			get
			{
				if (cbCursorKeyMode.GetActiveIter(out var iter))
				{
					return (TerminalCursorKeyMode)cbCursorKeyMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return TerminalCursorKeyMode.Normal;
			}
		}

		private TerminalBackspaceKeyMode CurrentBackspaceKeyMode
		{
			get
			{
				if (cbBackspaceKeyMode.GetActiveIter(out var iter))
				{
					return (TerminalBackspaceKeyMode)cbBackspaceKeyMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return TerminalBackspaceKeyMode.Normal;
			}
		}

		private TerminalHomeEndKeyMode CurrentHomeEndKeyMode
		{
			get
			{
				if (cbHomeEndKeyMode.GetActiveIter(out var iter))
				{
					return (TerminalHomeEndKeyMode)cbHomeEndKeyMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return TerminalHomeEndKeyMode.Normal;
			}
		}

		private TerminalFunctionKeysMode CurrentFunctionKeysMode
		{
			get
			{
				if (cbFunctionKeysMode.GetActiveIter(out var iter))
				{
					return (TerminalFunctionKeysMode)cbFunctionKeysMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return TerminalFunctionKeysMode.Normal;
			}
		}

		private TerminalLogPathType CurrentLogPathType
		{
			get
			{
				if (cbLogPathType.GetActiveIter(out var iter))
				{
					return (TerminalLogPathType)cbLogPathType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				// Unlike its siblings, the fallback here is the enum's zero value and not a named
				// member.
				return default;
			}
		}

		private TerminalLogMode CurrentLogMode
		{
			get
			{
				if (cbLogMode.GetActiveIter(out var iter))
				{
					return (TerminalLogMode)cbLogMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return TerminalLogMode.Append;
			}
		}

		private TerminalLogOverwriteMode CurrentLogOverwriteMode
		{
			get
			{
				if (cbLogOverwriteMode.GetActiveIter(out var iter))
				{
					return (TerminalLogOverwriteMode)cbLogOverwriteMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return TerminalLogOverwriteMode.Backup;
			}
		}

		private InternetProtocol CurrentInternetProtocol
		{
			get
			{
				if (cbInternetProtocol.GetActiveIter(out var iter))
				{
					return (InternetProtocol)cbInternetProtocol.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return InternetProtocol.Default;
			}
		}

		private DefaultBoolean CurrentDisplayErrorMessages
		{
			get
			{
				if (cbDisplayErrorMessages.GetActiveIter(out var iter))
				{
					return (DefaultBoolean)cbDisplayErrorMessages.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return DefaultBoolean.Default;
			}
		}

		private DefaultBoolean CurrentIgnoreSubstituteCharacter
		{
			get
			{
				if (cbIgnoreSubstituteCharacter.GetActiveIter(out var iter))
				{
					return (DefaultBoolean)cbIgnoreSubstituteCharacter.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return DefaultBoolean.Default;
			}
		}

		/// <summary>
		/// The getter yields null when the combo is missing, when the credential-repository
		/// checkbox is off, or when no credential row is selected. Otherwise it yields the selected
		/// connection's ID as a string.
		/// </summary>
		private string ProxyCredentialConnectionID
		{
			get
			{
				if (cbPortalCredentialSession == null)
				{
					return null;
				}

				if (!chkProxyUseCredentialRepository.Active)
				{
					return null;
				}

				var credential = CurrentPortalCredentialSession;

				if (credential == null)
				{
					return null;
				}

				return credential.ID.ToString();
			}

			// The setter selects the combo row whose connection ID matches the value, and warns
			// the user when a non-empty, non-static ID has no matching row.
			set
			{
				if (cbPortalCredentialSession == null)
				{
					return;
				}

				// The selection is cleared first, so an empty, static or unknown ID leaves nothing
				// selected and the getter then yields null.
				cbPortalCredentialSession.Active = -1;

				// Empty and static IDs return here with the selection cleared and no warning
				// shown.
				if (string.IsNullOrEmpty(value) || Connection.IsStaticCredentialID(value))
				{
					return;
				}

				var credentialFound = false;

				// Returning true from the callback stops the walk at the first match. Rows whose
				// value is not a Connection are skipped.
				cbPortalCredentialSession.Model.Foreach((model, path, iter) =>
				{
					if (!(model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Connection credential))
					{
						return false;
					}

					// The comparison ignores case by upper-casing both sides, so an ID saved in
					// lower case still matches the same ID in upper case.
					if (credential.ID.ToString().ToUpper() != value.ToUpper())
					{
						return false;
					}

					cbPortalCredentialSession.SetActiveIter(iter);
					credentialFound = true;

					return true;
				});

				// A saved ID that no row holds leaves nothing selected. The next save therefore
				// stores a null ProxyCredentialConnectionID, and the warning tells the user that.
				if (!credentialFound)
				{
					UIManager.ShowValidationMessage(MsgResources.UnableToFindTheCredentialsSessionThisSettingWillBeLost);
				}
			}
		}

		#endregion

		#region Events
		/// <summary>
		/// Handles option changes by name. A credential source other than Manual disables the
		/// inline username, password and related buttons. UseHostRepository disables the host
		/// entry. Other option names are ignored.
		/// </summary>
		public void OptionChanged(string optionName, object option)
		{
			switch (optionName)
			{
				case "CredentialConnectionID":
					// Only a CredentialSourceMode payload is acted on; a payload of any other type
					// leaves the fields as they are.
					if (option is CredentialSourceMode)
					{
						var source = (CredentialSourceMode)option;
						var sensitive = source == CredentialSourceMode.Manual;
						txtUserName.Sensitive = sensitive;
						txtPassword.Sensitive = sensitive;
						butPasswordGenerator.Sensitive = sensitive;
						butRevealPassword.Sensitive = sensitive;
						chkAlwaysAskPassword.Sensitive = sensitive;
					}
					break;
				case "UseHostRepository":
					if (option is bool)
					{
						var use = (bool)option;
						// Stores the flag in the inherited property as well, so later host
						// validation in SaveInConnection and SetControlStates follow it.
						UseHostRepository = use;
						txtHost.Sensitive = !use;
					}
					break;
			}
		}
		#endregion Events

		#region Public Methods

		/// <summary>
		/// Returns false after showing an error when the host or the needed log target is missing;
		/// in that case no property of connectionToSave has been changed. Otherwise it copies every
		/// setting and returns true.
		/// </summary>
		public override bool SaveInConnection(Connection connectionToSave)
		{
			// An empty host is accepted in template or default-settings mode, and when the host
			// comes from the host repository.
			if (string.IsNullOrEmpty(txtHost.Text) && !IsTemplateOrDefaultSettingsMode && !UseHostRepository)
			{
				UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
				return false;
			}

			// The log target is checked only when logging is on outside template mode. FullPath
			// needs a path, FilenameOnly needs a file name, and other path types pass unchecked.
			if (chkEnableLogging.Active && !IsTemplateOrDefaultSettingsMode)
			{
				switch (CurrentLogPathType)
				{
					case TerminalLogPathType.FullPath:
						if (string.IsNullOrEmpty(txtLogPath.Text))
						{
							UIManager.ShowErrorMessage(MsgResources.TheLogFilePathIsRequired);
							return false;
						}

						break;

					case TerminalLogPathType.FilenameOnly:
						if (string.IsNullOrEmpty(txtLogFileName.Text))
						{
							UIManager.ShowErrorMessage(MsgResources.TheLogFileNameIsRequired);
							return false;
						}

						break;
				}
			}

			// This matches LoadSettings, which converts PuTTY settings into Terminal. Saving
			// switches the type, so the connection is stored as native Telnet afterwards.
			if (connectionToSave.ConnectionType == ConnectionType.PuTTY)
			{
				connectionToSave.ConnectionType = ConnectionType.TelnetNative;
			}

			connectionToSave.Terminal.Host = txtHost.Text;
			connectionToSave.Terminal.HostPort = port;
			// A field that is disabled, for example while credentials come from the repository, is
			// saved as an empty string rather than keeping the text it holds.
			connectionToSave.Terminal.Username = txtUserName.Sensitive ? txtUserName.Text : string.Empty;
			connectionToSave.Terminal.Password = txtPassword.Sensitive ? txtPassword.Password : string.Empty;
			connectionToSave.Terminal.ExpectedUserPrompt = txtExpectedUserPrompt.Text;
			connectionToSave.Terminal.ExpectedPasswordPrompt = txtExpectedPasswordPrompt.Text;
			connectionToSave.Terminal.ExpectedOTPPrompt = txtOTPPromptString.Text;
			// The option counts only while its checkbox is enabled, so the credential repository
			// mode always saves false.
			connectionToSave.Terminal.AlwaysAskForPassword = chkAlwaysAskPassword.Active && chkAlwaysAskPassword.Sensitive;
			connectionToSave.Terminal.InternetProtocol = CurrentInternetProtocol;
			connectionToSave.Terminal.VerboseLevel = sbVerbose.ValueAsInt;
			connectionToSave.Terminal.PasswordDelay = sbPasswordDelay.ValueAsInt;
			connectionToSave.Terminal.EnableLogging = chkEnableLogging.Active;
			// Only the log target that matches the selected path type is kept. The other target is
			// saved empty, and both are saved empty when logging is off.
			connectionToSave.Terminal.LogPath = chkEnableLogging.Active && CurrentLogPathType == TerminalLogPathType.FullPath ? txtLogPath.Text : string.Empty;
			connectionToSave.Terminal.LogPathType = CurrentLogPathType;
			connectionToSave.Terminal.LogFilename = chkEnableLogging.Active && CurrentLogPathType == TerminalLogPathType.FilenameOnly ? txtLogFileName.Text : string.Empty;
			connectionToSave.Terminal.LogMode = CurrentLogMode;
			connectionToSave.Terminal.LogOverwriteMode = CurrentLogOverwriteMode;
			connectionToSave.Terminal.CloseOnDisconnect = chkCloseOnDisconnectOrError.Active;
			connectionToSave.Terminal.MaxScrollbackLines = sbMaxScrollbackLines.ValueAsInt;
			connectionToSave.Terminal.TerminalSize = CurrentTerminalSize;
			// Columns and rows are stored as 0 for Default size. For example, Custom with 120 by
			// 40 stores 120 and 40.
			connectionToSave.Terminal.Columns = CurrentTerminalSize == TerminalSize.Default ? 0 : sbColumns.ValueAsInt;
			connectionToSave.Terminal.Rows = CurrentTerminalSize == TerminalSize.Default ? 0 : sbRows.ValueAsInt;
			// LoadSettings turns a stored SilentMode into an error display choice of False, so
			// clearing SilentMode here still keeps that behaviour through ErrorDisplayMode.
			connectionToSave.Terminal.SilentMode = false;
			connectionToSave.Terminal.ErrorDisplayMode = CurrentDisplayErrorMessages;
			connectionToSave.Terminal.EnableTCPKeepalives = chkEnableTCPKeepalives.Active;
			connectionToSave.Terminal.TCPKeepaliveInterval = sbPingInterval.ValueAsInt;
			connectionToSave.Terminal.PingCharacter = txtPingCharacter.Text;

			// Proxy
			var modifyProxySettings = CurrentProxyType != TelnetTerminalProxyType.None;

			connectionToSave.Terminal.ProxyType = CurrentProxyType;
			connectionToSave.Terminal.ProxyMode = ProxyMode.ManualProxySettings;
			connectionToSave.Terminal.ProxyHost = modifyProxySettings ? txtProxyHost.Text : string.Empty;
			connectionToSave.Terminal.ProxyHostPort = modifyProxySettings ? portProxy : 0;
			connectionToSave.Terminal.ProxyUseCredentialRepository = chkProxyUseCredentialRepository.Active;
			connectionToSave.Terminal.ProxyLocalHostConnections = modifyProxySettings && chkConsiderProxyingLocalHostConnections.Active;
			connectionToSave.Terminal.ProxyDnsLookupType = modifyProxySettings ? CurrentProxyDnsLookup : TelnetTerminalDnsLookupType.Local;
			connectionToSave.Terminal.ProxyTelnetCommand = modifyProxySettings ? txtProxyTelnetCommand.Text : string.Empty;
			connectionToSave.Terminal.ProxyExcludedHosts = modifyProxySettings ? txtProxyExcludedHosts.Text : string.Empty;
			connectionToSave.Terminal.DoubleClickDelimiters = txtDoubleClickDelimiters.Text;
			connectionToSave.Terminal.ProxyCredentialConnectionID = ProxyCredentialConnectionID;

			// When a credential session supplies the proxy credentials, the inline proxy username
			// and password are saved empty.
			if (string.IsNullOrEmpty(ProxyCredentialConnectionID))
			{
				connectionToSave.Terminal.ProxyUsername = txtProxyUsername.Text;
				connectionToSave.Terminal.ProxyPassword = txtProxyPassword.Password;
			}
			else
			{
				connectionToSave.Terminal.ProxyUsername = string.Empty;
				connectionToSave.Terminal.ProxyPassword = string.Empty;
			}

			// With the override box unchecked, the default terminal name is used, although the
			// typed name is still saved.
			connectionToSave.Terminal.UseDefaultOverrideTerminalName = !chkOverrideTerminalType.Active;
			connectionToSave.Terminal.OverrideTerminalName = txtOverrideTerminalType.Text;
			connectionToSave.Terminal.Encoding = CurrentEncoding;
			connectionToSave.Terminal.AutoWrap = CurrentAutoWrap;
			connectionToSave.Terminal.LocalEcho = CurrentLocalEcho;
			connectionToSave.Terminal.KeypadMode = CurrentInitialKeypadMode;
			connectionToSave.Terminal.DisableKeypadMode = CurrentDisableApplicationKeypadMode;
			connectionToSave.Terminal.CursorType = CurrentCursorType;
			connectionToSave.Terminal.CursorBlink = CurrentCursorBlink;
			connectionToSave.Terminal.ResetScrollOnDisplay = CurrentResetScrollOnDisplay;
			connectionToSave.Terminal.ForceNonDestructiveBackspace = chkForceNonDestructiveBackspace.Active;
			connectionToSave.Terminal.ImplicitCRinLF = chkImplicitCarriageReturnInLinefeed.Active;
			connectionToSave.Terminal.ImplicitLFinCR = chkImplicitLinefeedInCarriageReturn.Active;
			connectionToSave.Terminal.SendTelnetNewLine = chkReturnKeySendsNewLineInsteadOfCarriageReturn.Active;
			connectionToSave.Terminal.CursorKeyMode = CurrentCursorKeyMode;
			connectionToSave.Terminal.BackspaceKeyMode = CurrentBackspaceKeyMode;
			connectionToSave.Terminal.HomeEndKeyMode = CurrentHomeEndKeyMode;
			connectionToSave.Terminal.FunctionKeysMode = CurrentFunctionKeysMode;

			// The legacy macro arrays are emptied. Commands that LoadSettings read from them are
			// saved again, together with the rest, as TerminalMacro objects, so each save moves
			// old macros into the newer format.
			connectionToSave.Terminal.AfterConnectMacros = [];
			connectionToSave.Terminal.AfterConnectMacrosMore = [];
			
			var commands = GetAfterConnectCommands();
			var moreCommands = GetAfterConnectMoreCommands();
			// The five fixed entries come first, then the extra lines, which is the order
			// LoadSettings uses to fill the fields back in.
			string[] afterConnectMacros = [..commands, ..moreCommands];
			
			connectionToSave.Terminal.AfterConnectTerminalMacros = afterConnectMacros.Select(command => new TerminalMacro(command)).ToArray();
			connectionToSave.Terminal.AfterConnectMacroDelay = sbAfterConnectMacroDelay.ValueAsInt;
			connectionToSave.Terminal.AfterConnectMacroEnterAfterCommand = chkAutomaticEnterAfterCommand.Active;
			connectionToSave.Terminal.IgnoreSubstituteCharacter = CurrentIgnoreSubstituteCharacter;

			return true;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Copies Connection.Terminal into the widgets. Each combo is filled with a predicate that
		/// picks the entry to select, so the Current* properties read back the stored value.
		/// </summary>
		private void LoadSettings()
		{
			// Replaces Connection.Terminal with a conversion of the PuTTY settings, so the rest of
			// this method reads one model for both connection types.
			if (Connection.ConnectionType == ConnectionType.PuTTY)
			{
				Connection.Terminal = Connection.Putty.ToTerminalConnection();
			}

			//Host
			txtHost.Text = Connection.Terminal.Host;
			port = Connection.Terminal.HostPort;

			// A port of 0 or the default leaves the button's label as it is. For example, 2323
			// shows "2323", while 23 keeps the localized text.
			if (port != 0 && port != DEFAULT_PORT)
			{
				butPort.Label = port.ToString();
			}

			txtUserName.Text = Connection.Terminal.Username;
			txtPassword.Password = Connection.Terminal.Password;
			lblPasswordAgoValue.Text = Connection.PasswordAgoLabel;
			lblPasswordAgoValue.Visible = !string.IsNullOrEmpty(txtPassword.Password);
			chkAlwaysAskPassword.Active = Connection.Terminal.AlwaysAskForPassword;
			txtExpectedUserPrompt.Text = Connection.Terminal.ExpectedUserPrompt;
			txtExpectedPasswordPrompt.Text = Connection.Terminal.ExpectedPasswordPrompt;
			txtOTPPromptString.Text = Connection.Terminal.ExpectedOTPPrompt;
			cbInternetProtocol.PopulateLocalized(value => value == Connection.Terminal.InternetProtocol);
			sbVerbose.Value = Connection.Terminal.VerboseLevel;
			sbPasswordDelay.Value = Connection.Terminal.PasswordDelay;
			chkEnableLogging.Active = Connection.Terminal.EnableLogging;
			cbLogMode.PopulateLocalized(value => value == Connection.Terminal.LogMode);
			cbLogOverwriteMode.PopulateLocalized(value => value == Connection.Terminal.LogOverwriteMode);
			txtLogPath.Text = Connection.Terminal.LogPath;
			txtLogFileName.Text = Connection.Terminal.LogFilename;
			chkCloseOnDisconnectOrError.Active = Connection.Terminal.CloseOnDisconnect;
			sbMaxScrollbackLines.Value = Connection.Terminal.MaxScrollbackLines;
			cbTerminalSize.PopulateLocalized(value => value == Connection.Terminal.TerminalSize);
			sbColumns.Value = Connection.Terminal.TerminalSize == TerminalSize.Default ? DEFAULT_PROXY_PORT : Connection.Terminal.Columns;
			sbRows.Value = Connection.Terminal.TerminalSize == TerminalSize.Default ? 24 : Connection.Terminal.Rows;

			// Terminal Logging
			cbLogPathType.PopulateLocalized(value => value == Connection.Terminal.LogPathType, new[] { default(TerminalLogPathType) });

			// A stored SilentMode is shown as error display False, whatever ErrorDisplayMode
			// holds.
			if (Connection.Terminal.SilentMode)
			{
				cbDisplayErrorMessages.PopulateLocalized(value => value == DefaultBoolean.False);
			}
			else
			{
				cbDisplayErrorMessages.PopulateLocalized(value => value == Connection.Terminal.ErrorDisplayMode);
			}

			chkEnableTCPKeepalives.Active = Connection.Terminal.EnableTCPKeepalives;
			sbPingInterval.Value = Connection.Terminal.TCPKeepaliveInterval;
			txtPingCharacter.Text = Connection.Terminal.PingCharacter;

			//Proxy
			LoadCredentialSessions();
			cbProxyType.PopulateLocalized(value => value == Connection.Terminal.ProxyType);
			txtProxyHost.Text = Connection.Terminal.ProxyHost;
			portProxy = Connection.Terminal.ProxyHostPort;

			if (portProxy != 0 && portProxy != DEFAULT_PROXY_PORT)
			{
				butProxyPort.Label = portProxy.ToString();
			}

			txtProxyUsername.Text = Connection.Terminal.ProxyUsername;
			txtProxyPassword.Password = Connection.Terminal.ProxyPassword;
			chkConsiderProxyingLocalHostConnections.Active = Connection.Terminal.ProxyLocalHostConnections;
			cbProxyDnsLookup.PopulateLocalized(value => value == Connection.Terminal.ProxyDnsLookupType);
			txtProxyTelnetCommand.Text = Connection.Terminal.ProxyTelnetCommand;
			txtProxyExcludedHosts.Text = Connection.Terminal.ProxyExcludedHosts;
			chkProxyUseCredentialRepository.Active = Connection.Terminal.ProxyUseCredentialRepository;
			// This can show the "credentials session not found" warning while the view is being
			// built.
			ProxyCredentialConnectionID = Connection.Terminal.ProxyCredentialConnectionID;

			//Advanced
			txtOverrideTerminalType.Text = string.IsNullOrEmpty(Connection.Terminal.OverrideTerminalName) ? OptionManager.Options.Terminal.OverrideTerminalName : Connection.Terminal.OverrideTerminalName;
			cbEncoding.PopulateLocalized(value => value == Connection.Terminal.Encoding);
			cbAutoWrap.PopulateLocalized(value => value == Connection.Terminal.AutoWrap);
			cbLocalEcho.PopulateLocalized(value => value == Connection.Terminal.LocalEcho);
			cbInitialKeypadMode.PopulateLocalized(value => value == Connection.Terminal.KeypadMode);
			cbDisableApplicationKeypadMode.PopulateLocalized(value => value == Connection.Terminal.DisableKeypadMode);
			cbCursorType.PopulateLocalized(value => value == Connection.Terminal.CursorType);
			cbCursorBlink.PopulateLocalized(value => value == Connection.Terminal.CursorBlink);
			cbResetScrollOnDisplay.PopulateLocalized(value => value == Connection.Terminal.ResetScrollOnDisplay);
			chkForceNonDestructiveBackspace.Active = Connection.Terminal.ForceNonDestructiveBackspace;
			chkImplicitCarriageReturnInLinefeed.Active = Connection.Terminal.ImplicitCRinLF;
			chkImplicitLinefeedInCarriageReturn.Active = Connection.Terminal.ImplicitLFinCR;
			chkReturnKeySendsNewLineInsteadOfCarriageReturn.Active = Connection.Terminal.SendTelnetNewLine;
			// The box is checked when the connection does not use the default name, or when it
			// stores a name of its own.
			chkOverrideTerminalType.Active = !Connection.Terminal.UseDefaultOverrideTerminalName || !string.IsNullOrEmpty(Connection.Terminal.OverrideTerminalName);
			txtDoubleClickDelimiters.Text = Connection.Terminal.DoubleClickDelimiters;
			cbCursorKeyMode.PopulateLocalized(value => value == Connection.Terminal.CursorKeyMode);
			cbBackspaceKeyMode.PopulateLocalized(value => value == Connection.Terminal.BackspaceKeyMode);
			cbHomeEndKeyMode.PopulateLocalized(value => value == Connection.Terminal.HomeEndKeyMode);
			cbFunctionKeysMode.PopulateLocalized(value => value == Connection.Terminal.FunctionKeysMode);

			//Macros
			sbAfterConnectMacroDelay.Value = Connection.Terminal.AfterConnectMacroDelay;
			chkAutomaticEnterAfterCommand.Active = Connection.Terminal.AfterConnectMacroEnterAfterCommand;
			// Macros are collected from the legacy array, then the TerminalMacro array, then the
			// legacy overflow array, in that order.
			var commands = new List<string>();
			commands.AddRange(Connection.Terminal.AfterConnectMacros); // Backward compatibility with macros saved in old version
			commands.AddRange(Connection.Terminal.AfterConnectTerminalMacros.Select(macro => macro.Macro));
			commands.AddRange(Connection.Terminal.AfterConnectMacrosMore);
			
			var array = commands.ToArray();

			if (!ArrayUtils.IsNullOrEmpty(array))
			{
				var str = string.Empty;

				for (var i = 0; i < array.Length; i++)
				{
					var content = array[i];

					// The first five commands go into the fixed entries and any others into the
					// text view. For example, with seven commands, entries 1 to 5 get the first
					// five, and the text view gets the sixth and seventh, each followed by CR LF.
					switch (i)
					{
						case 0:
							txtCommand1.Text = content;
							break;

						case 1:
							txtCommand2.Text = content;
							break;

						case 2:
							txtCommand3.Text = content;
							break;

						case 3:
							txtCommand4.Text = content;
							break;

						case 4:
							txtCommand5.Text = content;
							break;

						default:
							// GetAfterConnectMoreCommands strips CR and LF again when saving, so
							// these separators do not end up inside the saved commands.
							str = str + content + "\r\n";
							break;
					}
				}

				if (!string.IsNullOrEmpty(str))
				{
					txtMoreCommands.Buffer.Text = str;
				}
			}

			cbIgnoreSubstituteCharacter.PopulateLocalized(value => value == Connection.Terminal.IgnoreSubstituteCharacter);
		}

		/// <summary>
		/// Works out widget sensitivity and visibility from the current checkbox, combo and spin
		/// values. It runs after loading and from the signal handlers, so it must depend only on
		/// widget state and the inherited repository flags.
		/// </summary>
		private void SetControlStates()
		{
			#region Host

			txtHost.Sensitive = !UseHostRepository;
			lblHost.Sensitive = txtHost.Sensitive;
			txtUserName.Sensitive = !UseCredentialRepository;
			lblUserName.Sensitive = txtUserName.Sensitive;
			// The password is editable only when credentials are typed in, "always ask" is off,
			// and the data source allows a shared password.
			txtPassword.Sensitive = !UseCredentialRepository && !chkAlwaysAskPassword.Active && !ConnectionManager.DataSourceSettings.DisableSharedPassword;
			lblPassword.Sensitive = txtPassword.Sensitive;
			butRevealPassword.Sensitive = txtPassword.Sensitive;
			butPasswordGenerator.Sensitive = txtPassword.Sensitive;
			chkAlwaysAskPassword.Sensitive = !UseCredentialRepository;

			#endregion

			#region Advanced

			txtOverrideTerminalType.Sensitive = chkOverrideTerminalType.Active;

			#endregion

			#region Terminal Logging

			// Logging
			butBrowseLogPath.Sensitive = chkEnableLogging.Active;
			cbLogMode.Sensitive = chkEnableLogging.Active;
			lblLogMode.Sensitive = cbLogMode.Sensitive;
			// The overwrite-mode choice applies only while logging is on and the log mode is
			// Overwrite.
			cbLogOverwriteMode.Sensitive = chkEnableLogging.Active && CurrentLogMode == TerminalLogMode.Overwrite;
			lblLogOverwriteMode.Sensitive = cbLogOverwriteMode.Sensitive;

			// Log Path
			cbLogPathType.Sensitive = chkEnableLogging.Active;
			// Only the input for the selected path type is shown, FullPath with its browse button
			// or FilenameOnly, while sensitivity follows the logging checkbox.
			butBrowseLogPath.Visible = CurrentLogPathType == TerminalLogPathType.FullPath;
			txtLogPath.Visible = CurrentLogPathType == TerminalLogPathType.FullPath;
			txtLogPath.Sensitive = chkEnableLogging.Active;
			lblLogPath.Visible = CurrentLogPathType == TerminalLogPathType.FullPath;
			lblLogPath.Sensitive = txtLogPath.Sensitive;

			// Log Filename
			txtLogFileName.Visible = CurrentLogPathType == TerminalLogPathType.FilenameOnly;
			txtLogFileName.Sensitive = chkEnableLogging.Active;
			lblLogFilename.Visible = CurrentLogPathType == TerminalLogPathType.FilenameOnly;
			lblLogFilename.Sensitive = txtLogFileName.Sensitive;

			#endregion

			#region Proxy

			// The whole proxy grid is hidden for type None. The inline proxy credentials are also
			// disabled when the repository checkbox is on.
			gridProxy.Visible = CurrentProxyType != TelnetTerminalProxyType.None;
			txtProxyUsername.Sensitive = !chkProxyUseCredentialRepository.Active && CurrentProxyType != TelnetTerminalProxyType.None;
			lblProxyUserName.Sensitive = txtProxyUsername.Sensitive;
			butRevealProxyPassword.Sensitive = txtProxyUsername.Sensitive;
			txtProxyPassword.Sensitive = !chkProxyUseCredentialRepository.Active && CurrentProxyType != TelnetTerminalProxyType.None;
			lblProxyPassword.Sensitive = txtProxyPassword.Sensitive;
			cbPortalCredentialSession.Sensitive = chkProxyUseCredentialRepository.Active;
			butCredentialSession.Sensitive = chkProxyUseCredentialRepository.Active;

			#endregion

			#region Miscellaneous

			// The ping string is editable only when the ping interval is above zero.
			txtPingCharacter.Sensitive = sbPingInterval.Value > 0;
			lblPingString.Sensitive = txtPingCharacter.Sensitive;

			#endregion

			// Column and row inputs are shown only for Custom size, which matches SaveInConnection
			// storing 0 for Default.
			var showTerminalSize = CurrentTerminalSize == TerminalSize.Custom;
			lblColumns.Visible = showTerminalSize;
			sbColumns.Visible = showTerminalSize;
			lblRows.Visible = showTerminalSize;
			sbRows.Visible = showTerminalSize;
		}

		/// <summary>
		/// Returns the non-blank fixed macro entries, trimmed and in field order. Blank fields
		/// leave no gap: "ls", an empty entry and " pwd " give ["ls", "pwd"].
		/// </summary>
		private List<string> GetAfterConnectCommands()
		{
			var list = new List<string>();
			if (!string.IsNullOrEmpty(txtCommand1.Text.Trim()))
			{
				list.Add(txtCommand1.Text.Trim());
			}

			if (!string.IsNullOrEmpty(txtCommand2.Text.Trim()))
			{
				list.Add(txtCommand2.Text.Trim());
			}

			if (!string.IsNullOrEmpty(txtCommand3.Text.Trim()))
			{
				list.Add(txtCommand3.Text.Trim());
			}

			if (!string.IsNullOrEmpty(txtCommand4.Text.Trim()))
			{
				list.Add(txtCommand4.Text.Trim());
			}

			if (!string.IsNullOrEmpty(txtCommand5.Text.Trim()))
			{
				list.Add(txtCommand5.Text.Trim());
			}

			return list;
		}

		/// <summary>
		/// Splits the text view into one command per line and drops lines that become empty. An
		/// all-whitespace buffer yields an empty list.
		/// </summary>
		private List<string> GetAfterConnectMoreCommands()
		{
			var list = new List<string>();

			if (!string.IsNullOrEmpty(txtMoreCommands.Buffer.Text.Trim()))
			{
				for (var i = 0; i < txtMoreCommands.Buffer.LineCount; i++)
				{
					var start = txtMoreCommands.Buffer.GetIterAtLine(i);
					// For the last line, i + 1 is past the final line, and GTK then returns the
					// end of the buffer, so that line is still read in full.
					var end = txtMoreCommands.Buffer.GetIterAtLine(i + 1);

					// Each slice includes its line break. Removing CR and LF leaves the command,
					// while other spaces are kept, so "ls -l\r\n" becomes "ls -l".
					var str2 = txtMoreCommands.Buffer.GetText(start, end, false).Replace("\r", string.Empty).Replace("\n", string.Empty);

					if (!string.IsNullOrEmpty(str2))
					{
						list.Add(str2);
					}
				}
			}

			return list;
		}
		/// <summary>
		/// Refills the credential combo through UIHelper. The Changed handler is detached while the
		/// rows are replaced and attached again in finally, even when loading throws.
		/// </summary>
		private void LoadCredentialSessions(Connection[] connections = null, bool addPromptOnConnection = true)
		{
			try
			{
				cbPortalCredentialSession.Changed -= SetControlStates;
				UIHelper.LoadCredentialSessions(cbPortalCredentialSession, connections, addPromptOnConnection);
			}
			finally
			{
				cbPortalCredentialSession.Changed += SetControlStates;
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Adapter so GTK signals can call the parameterless SetControlStates.
		/// </summary>
		private void SetControlStates(object sender, System.EventArgs args)
		{
			SetControlStates();
		}

		/// <summary>
		/// Opens a save dialog filtered to log files. A blank or whitespace-only selection leaves
		/// the path unchanged.
		/// </summary>
		private void OnBrowseLogPath(object sender, System.EventArgs args)
		{
			UIManager.ShowSavePanel(FilterConsts.LOG_FILTER, null, fileSelected =>
			{
				if (string.IsNullOrWhiteSpace(fileSelected))
				{
					return;
				}

				txtLogPath.Text = fileSelected;
			});

			SetControlStates();
		}

		/// <summary>
		/// Selecting a credential goes through the ID setter, which finds and selects the matching
		/// combo row. A cancelled browse, which returns null, changes nothing.
		/// </summary>
		private void OnCredentialSession(object sender, System.EventArgs args)
		{
			var credential = ActionManager.BrowseCredentials(null);

			if (credential != null)
			{
				ProxyCredentialConnectionID = credential.ID.ToString();
			}
		}

		private void OnHelpTypingMacro(object sender, System.EventArgs args)
		{
			ActionManager.BrowseHelpTypingMacro();
		}

		/// <summary>
		/// Generates a port for whichever port button sent the event. A result of -1 keeps the
		/// current port, and the default value brings back the localized label.
		/// </summary>
		private void OnPortGenerator(object sender, System.EventArgs args)
		{
			if (sender == butPortGenerator)
			{
				var generatedPort = UIService.GeneratePort(new[] { port });

				port = generatedPort == -1 ? port : generatedPort;
				// The default port shows the localized text looked up by the button's name, while
				// any other port shows its number.
				butPort.Label = port == DEFAULT_PORT ? LocalizationManager.Source.GetTranslationWithNull(butPort.Name, LocalizationManager.UICulture) : port.ToString();
			}

			if (sender == butProxyPortGenerator)
			{
				var generatedPort = UIService.GeneratePort(new[] { portProxy });
				portProxy = generatedPort == -1 ? portProxy : generatedPort;

				butProxyPort.Label = portProxy == DEFAULT_PROXY_PORT ? LocalizationManager.Source.GetTranslationWithNull(butProxyPort.Name, LocalizationManager.UICulture) : portProxy.ToString();
			}
		}

		/// <summary>
		/// Runs the port dialog for the button that sent the event. Apply takes the chosen port,
		/// Accept takes the dialog's default port, and any other response leaves the port
		/// unchanged.
		/// </summary>
		private void OnSelectPort(object sender, System.EventArgs args)
		{
			if (sender == butPort)
			{
				var label = LocalizationManager.Source.GetTranslationWithNull(butPort.Name, LocalizationManager.UICulture);
				var portForm = new PortSelectionWindow(DEFAULT_PORT, port);
				var response = portForm.Run();

				// Choosing the default value with Apply also shows the localized label, so 23 here
				// looks the same as using Accept.
				if (response == (int)ResponseType.Apply)
				{
					port = portForm.Port;
					butPort.Label = port == DEFAULT_PORT ? label : port.ToString();
				}
				else if (response == (int)ResponseType.Accept)
				{
					port = portForm.DefaultPort;
					butPort.Label = label;
				}

				// The dialog is disposed after Run, whatever the response was.
				portForm.Dispose();
			}

			if (sender == butProxyPort)
			{
				var label = LocalizationManager.Source.GetTranslationWithNull(butProxyPort.Name, LocalizationManager.UICulture);
				var portForm = new PortSelectionWindow(DEFAULT_PROXY_PORT, portProxy);
				var response = portForm.Run();

				if (response == (int)ResponseType.Apply)
				{
					portProxy = portForm.Port;
					butProxyPort.Label = portProxy == DEFAULT_PROXY_PORT ? label : portProxy.ToString();
				}
				else if (response == (int)ResponseType.Accept)
				{
					portProxy = portForm.DefaultPort;
					butProxyPort.Label = label;
				}

				portForm.Dispose();
			}
		}

		/// <summary>
		/// An empty result from the generator keeps the existing password.
		/// </summary>
		private void OnShowPasswordGenerator(object sender, System.EventArgs args)
		{
			var password = UIManager.ShowPasswordGenerator();

			if (sender == butPasswordGenerator)
			{
				txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
			}
		}

		/// <summary>
		/// Signals the new host text under the "Host" option name through OptionChangeManager, with
		/// this view as the source, on every change of the entry.
		/// </summary>
		private void OnHostChanged(object sender, System.EventArgs args)
		{
			OptionChangeManager.SignalChanges(this, "Host", txtHost.Text);
		}

		#endregion Events
	}
}
