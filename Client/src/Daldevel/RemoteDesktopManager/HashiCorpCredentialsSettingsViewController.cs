/*
 * Builds and validates the settings panel for a HashiCorp Vault credential entry. BuildUIGrid
 * binds each control to a key path under ConnectionModel.Credentials, so edits reach the model
 * while the user types. LoadView then starts observing the selected authentication mode, which
 * drives ChangeTabs to show or hide rows. The folder button runs BrowseSecret: it validates,
 * gathers credentials from the entry or from My Account settings, opens a Vault entry picker and
 * writes back the composed secret path. OnBeforeOKClick validates again, blanks the fields the
 * chosen method does not use, and writes back generatedMountPath, the state shared by LoadView,
 * BrowseSecret and the OK path.
 */
using AppKit;
using System;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Properties;
using ObjCRuntime;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Helpers;
using Client;

namespace Daldevel.RemoteDesktopManager;

/// <summary>
/// Class to handle the HashiCorp Vault credentials settings view.
/// </summary>
[EditorForTypeDescriptor(typeof(HashiCorpVaultCredentialResolverConnectionTypeDescriptor))]
public class HashiCorpCredentialsSettingsViewController : BaseSettingsViewController
{
	/// <summary>
	/// Row handles kept so ChangeTabs can toggle visibility; they are only assigned in BuildUIGrid,
	/// so ChangeTabs cannot run before the grid is built.
	/// </summary>
	private UIRow alwaysAskPasswordRow;
	/// <summary>
	/// Read in LoadView from the connection's generated mount point, replaced by BrowseSecret only
	/// for a picked mount point with more than one path segment, and written back in
	/// OnBeforeOKClick.
	/// </summary>
	private string generatedMountPath;
	private UIRow mountPathRow;
	private UIRow passwordRow;
	private UIRow tokenRow;
	private UIRow usernameRow;

	public HashiCorpCredentialsSettingsViewController(NativeHandle handle) : base(handle)
	{ }

	[Export("initWithCoder:")]
	public HashiCorpCredentialsSettingsViewController(NSCoder coder) : base(coder)
	{ }

	public HashiCorpCredentialsSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
	{ }

	/// <summary>
	/// Checks run in order and stop at the first failure, which shows its error and returns false.
	/// The host must be non-empty and parse as an absolute URI. Unless My Account settings are
	/// used, Token needs a token, and every other method needs a username plus a password unless
	/// Always ask password is set. Example: Ldap, username "a", empty password, AlwaysAskPassword
	/// false gives ThePasswordIsRequired. The secret path is required unless browsing or always
	/// prompting with a list.
	/// </summary>
	public bool CanSaveFromControls(bool isBrowse = false)
	{
		if (string.IsNullOrEmpty(ConnectionModel.Credentials.HashiCorpVaultServer))
		{
			Daldevel.RemoteDesktopManager.Managers.UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheHostIsRequired);
			return false;
		}
		else if (!Uri.TryCreate(ConnectionModel.Credentials.HashiCorpVaultServer, UriKind.Absolute, out var uri))
		{
			Daldevel.RemoteDesktopManager.Managers.UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheUrlIsNotValid);
			return false;
		}

		if (!ConnectionModel.Credentials.HashiCorpVaultUseMyAccountSettings)
		{
			if (ConnectionModel.Credentials.CredentialsConnection.HashiCorpVaultAuthenticationMethod == Business.HashiCorpVaultAuthenticationMethod.Token)
			{
				if (string.IsNullOrEmpty(ConnectionModel.Credentials.HashiCorpVaultToken))
				{
					Daldevel.RemoteDesktopManager.Managers.UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheTokenIsRequired);
					return false;
				}
			}
			else if (string.IsNullOrEmpty(ConnectionModel.Credentials.HashiCorpVaultUsername))
			{
				Daldevel.RemoteDesktopManager.Managers.UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheUserNameIsRequired);
				return false;
			}
		}

		if (!ConnectionModel.Credentials.HashiCorpVaultUseMyAccountSettings && !ConnectionModel.Credentials.HashiCorpVaultAlwaysAskPassword && (ConnectionModel.Credentials.CredentialsConnection.HashiCorpVaultAuthenticationMethod != Business.HashiCorpVaultAuthenticationMethod.Token && string.IsNullOrEmpty(ConnectionModel.Credentials.HashiCorpVaultPassword)))
		{
			Daldevel.RemoteDesktopManager.Managers.UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.ThePasswordIsRequired);
			return false;
		}

		// Browsing skips this check because browsing is what fills the secret path.
		if (!isBrowse && !ConnectionModel.Credentials.HashiCorpVaultAlwaysPromptWithList && string.IsNullOrEmpty(ConnectionModel.Credentials.HashiCorpVaultSecretPath))
		{
			Daldevel.RemoteDesktopManager.Managers.UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheSecretIsRequired);
			return false;
		}

		return true;
	}

	public override void LoadView()
	{
		base.LoadView();

		// The grid must be built before observing starts, because the Initial option below calls
		// ChangeTabs at once and it needs the row fields set.
		var uiGrid = this.BuildUIGrid();
		uiGrid.EmbedUnder(this.View);

		var minSize = uiGrid.GetMinimumSize();
		this.View.PreferredSize = new CGSize(minSize.Width, minSize.Height);

		// Initial makes ChangeTabs run immediately, so row visibility matches the stored mode
		// before the view appears, and again on each later change of the mode.
		ObservingHandler.StartObserving(this.ConnectionModel.Credentials, "selectedHashiCorpVaultAuthenticationMode", NSKeyValueObservingOptions.Initial, this.ChangeTabs);

		// Store the original generated mount path
		this.generatedMountPath = this.ConnectionModel.Connection.Credentials.HashiCorpVaultGeneratedMountPoint;
	}

	/// <summary>
	/// Base validation runs first, then this class's own checks, and only then are fields blanked,
	/// so a failed check leaves the model unchanged. Blanking happens in order: by method, then the
	/// secret path when prompting with a list, then token, username and password when My Account
	/// settings are used, whatever the method.
	/// </summary>
	public override bool OnBeforeOKClick()
	{
		if(!base.OnBeforeOKClick())
		{
			return false;
		}

		if (!this.CanSaveFromControls(isBrowse : false))
		{
			return false;
		}

		// Token clears username, password and mount point. The other three methods clear only the
		// token. A method not listed here leaves every field as it is.
		switch (this.ConnectionModel.Credentials.CredentialsConnection.HashiCorpVaultAuthenticationMethod)
		{
			case Business.HashiCorpVaultAuthenticationMethod.Userpass:
			case Business.HashiCorpVaultAuthenticationMethod.Ldap:
			case Business.HashiCorpVaultAuthenticationMethod.ApiKey:
				this.ConnectionModel.Credentials.HashiCorpVaultToken = string.Empty;
				break;
			case Business.HashiCorpVaultAuthenticationMethod.Token:
				this.ConnectionModel.Credentials.HashiCorpVaultUsername = string.Empty;
				this.ConnectionModel.Credentials.HashiCorpVaultPassword = string.Empty;
				this.ConnectionModel.Credentials.HashiCorpVaultMountPoint = string.Empty;
				break;
		}

		if (this.ConnectionModel.Credentials.HashiCorpVaultAlwaysPromptWithList)
		{
			this.ConnectionModel.Credentials.HashiCorpVaultSecretPath = string.Empty;
		}

		if (this.ConnectionModel.Credentials.CredentialsConnection.HashiCorpVaultUseMyAccountSettings)
		{
			this.ConnectionModel.Credentials.HashiCorpVaultToken = string.Empty;
			this.ConnectionModel.Credentials.HashiCorpVaultUsername = string.Empty;
			this.ConnectionModel.Credentials.HashiCorpVaultPassword = string.Empty;
		}

		// Restore the generated mount path
		this.ConnectionModel.Credentials.HashiCorpVaultGeneratedMountPoint = this.generatedMountPath;

		return true;
	}

	/// <summary>
	/// Handler for the secret folder button. Starts from the entry's own method, token, username,
	/// password and mount point.
	/// </summary>
	private void BrowseSecret(object sender, EventArgs e)
	{
		if (!this.CanSaveFromControls(isBrowse : true))
		{
			// Missing information
			return;
		}

		var hashicorpVaultDataSourceConnection = this.ConnectionModel.Credentials.CredentialsConnection;

		var hashiCorpVaultAuthenticationMethod = hashicorpVaultDataSourceConnection.HashiCorpVaultAuthenticationMethod;
		var hashiCorpVaultToken = hashicorpVaultDataSourceConnection.HashiCorpVaultToken;
		var hashiCorpVaultUsername = hashicorpVaultDataSourceConnection.HashiCorpVaultUsername;
		var hashiCorpVaultPassword = hashicorpVaultDataSourceConnection.HashiCorpVaultPassword;
		var hashiCorpVaultMountPoint = hashicorpVaultDataSourceConnection.HashiCorpVaultMountPoint;

		// With My Account settings, all five values are taken from the user's saved settings
		// instead, after giving the user a chance to complete them.
		if (hashicorpVaultDataSourceConnection.HashiCorpVaultUseMyAccountSettings)
		{
			var myAccountSettings = Engine.Context.UserSettings;
			var hashiCorpVaultSettings = Daldevel.RemoteDesktopManager.Managers.MyAccountSettingsManager.GetUserSettings(this.Engine, myAccountSettings.HashiCorpVaultSaveLocation);

			// Settings count as incomplete when Token has no token, or when another method has no
			// username, or has no password and is not keeping the password in memory. Returning
			// false from the My Account dialog cancels the browse.
			if ((hashiCorpVaultSettings.HashiCorpVaultAuthenticationMethod == Business.HashiCorpVaultAuthenticationMethod.Token && string.IsNullOrEmpty(hashiCorpVaultSettings.HashiCorpVaultToken))
				|| (hashiCorpVaultSettings.HashiCorpVaultAuthenticationMethod != Business.HashiCorpVaultAuthenticationMethod.Token && (string.IsNullOrEmpty(hashiCorpVaultSettings.HashiCorpVaultUsername) || (string.IsNullOrEmpty(hashiCorpVaultSettings.HashiCorpVaultPassword) && !hashiCorpVaultSettings.HashiCorpVaultKeepPasswordInMemory))))
			{
				if (!Kernel.UIService.ShowMyAccountSettings(this.Engine, MyAccountSettingsType.CredentialResolverHashicorpVault))
				{
					return;
				}
			}

			hashiCorpVaultAuthenticationMethod = hashiCorpVaultSettings.HashiCorpVaultAuthenticationMethod;
			hashiCorpVaultToken = hashiCorpVaultSettings.HashiCorpVaultToken;
			hashiCorpVaultUsername = hashiCorpVaultSettings.HashiCorpVaultUsername;
			hashiCorpVaultPassword = hashiCorpVaultSettings.HashiCorpVaultPassword;
			hashiCorpVaultMountPoint = hashiCorpVaultSettings.HashiCorpVaultMountPoint;
		}

		// The prompted password replaces the password from either source. An empty result,
		// including a cancel, aborts the browse.
		if (this.ConnectionModel.Credentials.HashiCorpVaultAlwaysAskPassword)
		{
			var password = Kernel.UIService.ShowLoginPassword(null, null, null, null, true);

			if (string.IsNullOrEmpty(password))
			{
				return;
			}

			hashiCorpVaultPassword = password;
		}

		// Server and namespace always come from this entry, even when the credentials come from My
		// Account settings.
		var selectHashiCorpVaultEntryResult = Kernel.UIService.ShowSelectHashiCorpVaultEntry(
																hashiCorpVaultAuthenticationMethod,
																ConnectionModel.Credentials.HashiCorpVaultServer,
																ConnectionModel.Credentials.HashiCorpVaultNamespace,
																hashiCorpVaultUsername,
																hashiCorpVaultPassword,
																hashiCorpVaultToken,
																hashiCorpVaultMountPoint);

		if (selectHashiCorpVaultEntryResult.Canceled)
		{
			return;
		}

		// Joins the picked mount point and path, each passed through EnsureTraillingSlash, and
		// then appends the key.
		this.ConnectionModel.Credentials.HashiCorpVaultSecretPath = $"{HashiCorpVaultManager.EnsureTraillingSlash(selectHashiCorpVaultEntryResult.MountPoint)}{HashiCorpVaultManager.EnsureTraillingSlash(selectHashiCorpVaultEntryResult.Path)}{selectHashiCorpVaultEntryResult.Key}";
		// A null engine type from the picker falls back to KvV2.
		this.ConnectionModel.Connection.Credentials.HashiCorpVaultEngineType = selectHashiCorpVaultEntryResult.EngineType ?? HashiCorpVaultEngineType.KvV2;

		// Store the generated mount path
		if (selectHashiCorpVaultEntryResult.MountPoint.Split(['/'], StringSplitOptions.RemoveEmptyEntries).Length > 1)
		{
			// Example: "kv/team" splits into 2 non-empty segments and is stored. "secret/" yields
			// 1 segment and leaves the earlier value.
			this.generatedMountPath = selectHashiCorpVaultEntryResult.MountPoint;
		}
	}

	/// <summary>
	/// Builds a single box with rows in a fixed order. Each "value" binding uses
	/// ContinuouslyUpdatesValue so the model follows every keystroke. Every "enabled" binding
	/// follows isEditable, and each "enabled2"/"enabled3" binding goes through the negate
	/// transformer. AppKit combines numbered enabled bindings with AND, so such a control is
	/// enabled only while the view is editable and the bound flag is off. Five rows are stored for
	/// ChangeTabs.
	/// </summary>
	private UIGrid.UIGrid BuildUIGrid()
	{
		var bindingOptions = new BindingOptions
		{
			ContinuouslyUpdatesValue = true
		};

		var negateBooleanBindingOptions = new BindingOptions
		{
			ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName
		};

		var uiGrid = new UIGrid.UIGrid(this.Class.Name);
		var box = uiGrid.CreateBox();

		// Server/URI
		var hashiCorpVaultServerCell = new UITextFieldCell(250);
		hashiCorpVaultServerCell.NativeTextField.Bind("value", this, "connectionModel.credentials.hashiCorpVaultServer", bindingOptions);
		hashiCorpVaultServerCell.NativeTextField.Bind("enabled", this, "self.isEditable");

		box.CreateStandardRow(new UILabelCell(UIResources.lblHost, 200, true), hashiCorpVaultServerCell);

		// Namespace
		var hashiCorpVaultNamespaceCell = new UITextFieldCell(250);
		hashiCorpVaultNamespaceCell.NativeTextField.Bind("value", this, "connectionModel.credentials.hashiCorpVaultNamespace", bindingOptions);
		hashiCorpVaultNamespaceCell.NativeTextField.Bind("enabled", this, "self.isEditable");

		box.CreateStandardRow(new UILabelCell(UIResources.lblNamespace, 200, true), hashiCorpVaultNamespaceCell);

		// Use My Settings Account
		var useMyAccountSettingsCell = new UICheckBoxCell(UIResources.lblUseMyAccountSettings);
		useMyAccountSettingsCell.NativeButton.Bind("value", this, "connectionModel.credentials.hashiCorpVaultUseMyAccountSettings");
		useMyAccountSettingsCell.NativeButton.Bind("enabled", this, "self.isEditable");

		box.CreateCheckboxRow(new UISpaceCell(200), useMyAccountSettingsCell);

		// Authentication type
		var authenticationTypeCell = new UIPopUpButtonCell(250);
		// The list supplies the items and its "text" supplies the titles. selectedObject writes
		// the chosen mode to the key that LoadView observes.
		authenticationTypeCell.NativeButton.Bind("content", this, "connectionModel.credentials.availableHashiCorpVaultAuthenticationMethods");
		authenticationTypeCell.NativeButton.Bind("contentValues", this, "connectionModel.credentials.availableHashiCorpVaultAuthenticationMethods.text");
		authenticationTypeCell.NativeButton.Bind("selectedObject", this, "connectionModel.credentials.selectedHashiCorpVaultAuthenticationMode");
		authenticationTypeCell.NativeButton.Bind("enabled", this, "self.isEditable");
		authenticationTypeCell.NativeButton.Bind("enabled2", this, "connectionModel.credentials.hashiCorpVaultUseMyAccountSettings", negateBooleanBindingOptions);

		box.CreateStandardRow(new UISpaceCell(200), authenticationTypeCell);

		// Username
		var usernameCell = new UITextFieldCell(250);
		usernameCell.NativeTextField.Bind("value", this, "connectionModel.credentials.hashiCorpVaultUsername", bindingOptions);
		usernameCell.NativeTextField.Bind("enabled", this, "self.isEditable");
		usernameCell.NativeTextField.Bind("enabled2", this, "connectionModel.credentials.hashiCorpVaultUseMyAccountSettings", negateBooleanBindingOptions);

		this.usernameRow = box.CreateStandardRow(new UILabelCell(UIResources.lblUserName, 200, true), usernameCell);

		// Password
		var passwordCell = new UIPasswordViewCell(this.Engine, 250);
		passwordCell.NativePasswordView.TextField.Bind("value", this, "connectionModel.credentials.hashiCorpVaultPassword", bindingOptions);
		passwordCell.NativePasswordView.Bind("enabled", this, "self.isEditable");
		passwordCell.NativePasswordView.Bind("enabled2", this, "connectionModel.credentials.hashiCorpVaultAlwaysAskPassword", negateBooleanBindingOptions);
		passwordCell.NativePasswordView.Bind("enabled3", this, "connectionModel.credentials.hashiCorpVaultUseMyAccountSettings", negateBooleanBindingOptions);
		passwordCell.NativePasswordView.ShowToggleButton = true;
		passwordCell.NativePasswordView.ShowOptionButton = false;

		this.passwordRow = box.CreateStandardRow(new UILabelCell(UIResources.lblPassword, 200, true), passwordCell);

		// Always ask password
		var alwaysPromptPasswordCell = new UICheckBoxCell(UIResources.lblAlwaysAskPassword);
		alwaysPromptPasswordCell.NativeButton.Bind("value", this, "connectionModel.credentials.hashiCorpVaultAlwaysAskPassword");
		alwaysPromptPasswordCell.NativeButton.Bind("enabled", this, "self.isEditable");
		alwaysPromptPasswordCell.NativeButton.Bind("enabled2", this, "connectionModel.credentials.hashiCorpVaultUseMyAccountSettings", negateBooleanBindingOptions);

		this.alwaysAskPasswordRow = box.CreateCheckboxRow(new UISpaceCell(200), alwaysPromptPasswordCell);

		// Token
		var tokenCell = new UIPasswordViewCell(this.Engine, 250);
		tokenCell.NativePasswordView.TextField.Bind("value", this, "connectionModel.credentials.hashiCorpVaultToken", bindingOptions);
		tokenCell.NativePasswordView.Bind("enabled", this, "self.isEditable");
		tokenCell.NativePasswordView.Bind("enabled2", this, "connectionModel.credentials.hashiCorpVaultUseMyAccountSettings", negateBooleanBindingOptions);
		tokenCell.NativePasswordView.ShowToggleButton = true;
		tokenCell.NativePasswordView.ShowOptionButton = false;

		this.tokenRow = box.CreateStandardRow(new UILabelCell(UIResources.lblToken, 200, true), tokenCell);

		// Mount Point
		var mountPointCell = new UITextFieldCell(250)
		{
			RightPadding = 1,
		};
		mountPointCell.NativeTextField.Bind("value", this, "connectionModel.credentials.hashiCorpVaultMountPoint", bindingOptions);
		mountPointCell.NativeTextField.Bind("enabled", this, "self.isEditable");
		mountPointCell.NativeTextField.Bind("enabled2", this, "connectionModel.credentials.hashiCorpVaultUseMyAccountSettings", negateBooleanBindingOptions);

		this.mountPathRow = box.CreateStandardRow(new UILabelCell(UIResources.lblMountPath, 200, true), mountPointCell);

		// Secret Path
		var hashiCorpVaultSecretCell = new UITextFieldCell(250)
		{
			RightPadding = 1,
		};
		hashiCorpVaultSecretCell.NativeTextField.Bind("value", this, "connectionModel.credentials.hashiCorpVaultSecretPath", bindingOptions);
		hashiCorpVaultSecretCell.NativeTextField.Bind("enabled", this, "self.isEditable");
		hashiCorpVaultSecretCell.NativeTextField.Bind("enabled2", this, "connectionModel.credentials.hashiCorpVaultAlwaysPromptWithList", negateBooleanBindingOptions);

		// Enabled only while editable and while Always prompt with list is off; clicking it runs
		// BrowseSecret.
		var hashiCorpVaultSecretButtonCell = new UIButtonCell(NSImage.ImageNamed(NSImageName.FolderSmart), rectangle: true);
		hashiCorpVaultSecretButtonCell.NativeButton.Hidden = false;
		hashiCorpVaultSecretButtonCell.NativeButton.Bind("enabled", this, "self.isEditable");
		hashiCorpVaultSecretButtonCell.NativeButton.Bind("enabled2", this, "connectionModel.credentials.hashiCorpVaultAlwaysPromptWithList", negateBooleanBindingOptions);
		hashiCorpVaultSecretButtonCell.Activated += this.BrowseSecret;

		box.CreateStandardRow(new UILabelCell(UIResources.lblSecret, 200, true), hashiCorpVaultSecretCell, hashiCorpVaultSecretButtonCell);

		// Always prompt with list
		var hashiCorpVaultSecretPromptWithCell = new UICheckBoxCell(UIResources.lblAlwaysPromptWithList);
		hashiCorpVaultSecretPromptWithCell.NativeButton.Bind("value", this, "connectionModel.credentials.hashiCorpVaultAlwaysPromptWithList");
		hashiCorpVaultSecretPromptWithCell.NativeButton.Bind("enabled", this, "self.isEditable");

		box.CreateCheckboxRow(new UISpaceCell(200), hashiCorpVaultSecretPromptWithCell);

		return uiGrid;
	}

	/// <summary>
	/// Token shows only the token row and hides username, password, always ask password and mount
	/// path. Userpass, Ldap and ApiKey do the reverse. Any other method leaves visibility as it
	/// was.
	/// </summary>
	private void ChangeTabs()
	{
		switch (ConnectionModel.Credentials.CredentialsConnection.HashiCorpVaultAuthenticationMethod)
		{
			case Business.HashiCorpVaultAuthenticationMethod.Token:
				this.tokenRow.Visible = true;
				this.usernameRow.Visible = false;
				this.passwordRow.Visible = false;
				this.alwaysAskPasswordRow.Visible = false;
				this.mountPathRow.Visible = false;
				break;
			case Business.HashiCorpVaultAuthenticationMethod.Userpass:
			case Business.HashiCorpVaultAuthenticationMethod.Ldap:
			case Business.HashiCorpVaultAuthenticationMethod.ApiKey:
				this.usernameRow.Visible = true;
				this.passwordRow.Visible = true;
				this.alwaysAskPasswordRow.Visible = true;
				this.tokenRow.Visible = false;
				this.mountPathRow.Visible = true;
				break;
		}
	}
}
