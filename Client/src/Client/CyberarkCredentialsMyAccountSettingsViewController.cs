/*
 * Edits CyberArk credential settings: a username, a password, and an option to append an RSA
 * SecurID code taken from one of the user's RSA SecurID connections. KVO-exported properties back
 * the controls built in AddAccountSpecificRowsToBox. The connection popup lists PasswordList
 * connections whose credentials are of RSA SecurID type. The selection is kept only as a
 * connection ID string, which LoadSettings and SaveSettings copy to and from
 * DataSourceUserSettings.
 */
using System;

using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

using Foundation;

using ObjCRuntime;
namespace Client;

public class CyberArkCredentialsMyAccountSettingsViewController : BaseMyAccountSettingsViewController
{
	/// <summary>
	/// ID of the selected RSA connection as produced by ID.ToString(). An empty string means no
	/// selection, and SelectedRsaConnection compares against this value by string equality.
	/// </summary>
	String cyberArkRSASecurIDConnectionID;

	String password;

	Boolean rsaActived;

	NSArray rsaConnections;

	String username;

	public CyberArkCredentialsMyAccountSettingsViewController(NativeHandle handle) : base(handle)
	{

	}

	[Export("initWithCoder:")]
	public CyberArkCredentialsMyAccountSettingsViewController(NSCoder coder) : base(coder)
	{
	}

	public CyberArkCredentialsMyAccountSettingsViewController(ConnectionEngine engine) : base(engine)
	{
	}

	[Export("password")]
	public String Password
	{
		get { return this.password; }
		set
		{
			this.WillChangeValue("password");
			this.password = value;
			this.DidChangeValue("password");
		}
	}

	[Export("rsaActived")]
	public Boolean RsaActived
	{
		get { return this.rsaActived; }
		set
		{
			this.WillChangeValue("rsaActived");
			this.rsaActived = value;
			this.DidChangeValue("rsaActived");
		}
	}

	[Export("rsaConnections")]
	public NSArray RsaConnections
	{
		get
		{
			if (this.rsaConnections == null)
			{
				// Filled once, on the first read, and cached for the lifetime of this instance.
				// Later changes to ConnectionManager.Connections are not reflected by this
				// instance.
				this.rsaConnections = this.InitializeRSASecurIDCredentialList();
			}

			return this.rsaConnections;
		}
	}

	[Export("selectedRsaConnection")]
	public ConnectionModel SelectedRsaConnection
	{
		get
		{
			// With no stored ID and at least one connection, the first connection is selected
			// through the setter, which records its ID and raises change notifications; the loop
			// below then finds it. This reads the rsaConnections field rather than RsaConnections,
			// so the list must already be built; the popup's content binding is created before its
			// selectedObject binding.
			if (String.IsNullOrEmpty(this.cyberArkRSASecurIDConnectionID) && this.rsaConnections.Count > 0)
			{
				this.SelectedRsaConnection = this.rsaConnections.GetItem<ConnectionModel>(0);
			}

			// Each listed connection's ID string is compared with the stored one. If the stored ID
			// matches none of them, the getter returns null and the stored ID is kept unchanged.
			for (nuint i = 0; i < this.rsaConnections.Count; i++)
			{
				var connection = this.rsaConnections.GetItem<ConnectionModel>(i);
				if (connection.Connection.ID.ToString() == this.cyberArkRSASecurIDConnectionID)
				{
					return connection;
				}
			}

			return null;
		}
		set
		{
			this.WillChangeValue("selectedRsaConnection");
			// A null selection is stored as an empty string. The getter later treats that as unset
			// and replaces it with the first connection, if any exist.
			if (value == null)
			{
				this.cyberArkRSASecurIDConnectionID = String.Empty;
			}
			else
			{
				this.cyberArkRSASecurIDConnectionID = value.Connection.ID.ToString();
			}
			this.DidChangeValue("selectedRsaConnection");
		}
	}

	[Export("username")]
	public String Username
	{
		get { return this.username; }
		set
		{
			this.WillChangeValue("username");
			this.username = value;
			this.DidChangeValue("username");
		}
	}

	protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.CyberArkCredentials;

	protected override void AddAccountSpecificRowsToBox(UIBox box)
	{
		var defaultBindingOptions = new BindingOptions { ContinuouslyUpdatesValue = true };

		var userNameTextField = new UITextFieldCell(300f);
		userNameTextField.NativeTextField.Bind("value", this, "username", defaultBindingOptions);

		box.CreateStandardRow(
			new UILabelCell(UIResources.lblUserName, 150f, true),
			userNameTextField
		);

		var passwordTextField = new UIPasswordViewCell(this.Engine, 300f);
		passwordTextField.NativePasswordView.TextField.Bind("value", this, "password", defaultBindingOptions);
		passwordTextField.NativePasswordView.ShowToggleButton = true;
		passwordTextField.NativePasswordView.ShowOptionButton = false;

		box.CreateStandardRow(
			new UILabelCell(UIResources.lblPassword, 150f, true),
			passwordTextField
		);

		var appendCodeRSA = new UICheckBoxCell(UIResources.lblAppendRSASecurIDCodeToPassword);
		appendCodeRSA.NativeButton.Bind("value", this, "rsaActived");

		box.CreateCheckboxRow(
		   new UISpaceCell(150f),
		   appendCodeRSA
	   );


		var oRSAPopupButton = new UIPopUpButtonCell(300f);
		// content is the connection list, and contentValues is the name of each ConnectionModel.
		// selectedObject maps through SelectedRsaConnection to the stored ID. enabled follows the
		// append-code checkbox directly, without negation.
		oRSAPopupButton.NativeButton.Bind("content", this, "self.rsaConnections");
		oRSAPopupButton.NativeButton.Bind("contentValues", this, "self.rsaConnections.name");
		oRSAPopupButton.NativeButton.Bind("selectedObject", this, "selectedRsaConnection");
		oRSAPopupButton.NativeButton.Bind("enabled", this, "rsaActived");

		box.CreateStandardRow(
			new UISpaceCell(150f),
			oRSAPopupButton
		);

	}

	protected override void ClearFields()
	{
		this.Username = String.Empty;
		this.Password = String.Empty;
		this.RsaActived = false;
	}

	protected override void ClearSettings(DataSourceUserSettings userSettings)
	{
		userSettings.CyberArkUsername = String.Empty;
		userSettings.CyberArkPassword = String.Empty;
		userSettings.CyberArkAppendRSASecurIDCodeToPassword = false;
		userSettings.CyberArkRSASecurIDConnectionID = String.Empty;
	}

	protected override void LoadSettings(DataSourceUserSettings userSettings)
	{
		this.Username = userSettings.CyberArkUsername;
		this.Password = userSettings.CyberArkPassword;
		this.rsaActived = userSettings.CyberArkAppendRSASecurIDCodeToPassword;
		this.cyberArkRSASecurIDConnectionID = userSettings.CyberArkRSASecurIDConnectionID;
	}

	protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
	{
		return DataSourceManager.UserSettings.CyberArkSaveLocation;
	}

	protected override void SaveSettings(DataSourceUserSettings userSettings)
	{
		userSettings.CyberArkUsername = this.Username;
		userSettings.CyberArkPassword = this.Password;
		userSettings.CyberArkAppendRSASecurIDCodeToPassword = this.RsaActived;
		// The connection ID is saved whether or not the append option is checked.
		userSettings.CyberArkRSASecurIDConnectionID = this.cyberArkRSASecurIDConnectionID;
	}

	protected override void SaveSettingsGeneral()
	{
		DataSourceManager.UserSettings.CyberArkSaveLocation = saveLocation;
	}

	/// <summary>
	/// Wraps each qualifying connection in a ConnectionModel tied to this controller's Engine.
	/// Connections of any other type, and PasswordList connections whose credential type is not RSA
	/// SecurID, are skipped. If none qualify, the array is empty, the popup is empty and the
	/// selection is null.
	/// </summary>
	private NSArray InitializeRSASecurIDCredentialList()
	{
		var connections = new NSMutableArray();

		foreach (var connection in ConnectionManager.Connections)
		{
			if (connection.ConnectionType != ConnectionType.PasswordList || connection.Credentials.CredentialType != CredentialResolverConnectionType.RSASecurID)
			{
				continue;
			}

			connections.Add(new ConnectionModel(this.Engine, connection));
		}

		return connections;
	}
}
