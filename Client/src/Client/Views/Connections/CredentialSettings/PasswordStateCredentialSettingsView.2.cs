/*
 * Lets the user edit a connection's Passwordstate credential settings in a GTK form whose widgets
 * are bound from the builder file. LoadSettings copies the connection's credentials into the
 * widgets and into private fields holding the selected password list and password. The Credentials
 * property builds a separate CredentialsConnection from the current widget values, which the
 * readers and selection windows use. SaveInConnection validates and then writes the values back.
 * The list and password are each tracked as an ID and name pair, where -1 means none, and
 * SetPasswordList and SetPassword keep those fields, the text boxes and the list icon in step.
 */
using System;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.PasswordStateData;
using Client.Windows.Select;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager.Services;
using Button = Gtk.Button;
using Image=Gtk.Image;
using Entry = Gtk.Entry;
using Grid = Gtk.Grid;

namespace Client.Views.Connections.CredentialSettings
{
	[EditorForTypeDescriptor(typeof(PasswordstateCredentialResolverConnectionTypeDescriptor))]
	public class PasswordStateCredentialSettingsView : BaseConnectionSettingsView
	{
		/// <summary>
		/// Column of cbAPIMode's model that holds the PasswordStateApiMode value; every read of the
		/// active mode casts the value from this column.
		/// </summary>
		private const int COLUMN_APIMODE_VALUE = 1;
		
		private readonly PasswordEntry txtWindowsPassword;
		private Daldevel.Drawing.Image passwordListImage;
		
		/// <summary>
		/// Cache for VerifyIsPasswordListKey, keyed on the API key, URL and port of the last check;
		/// the result starts as true before any check runs.
		/// </summary>
		private CredentialsConnection lastKeyCheckCredential;
		private bool lastKeyCheckValue = true;
		
		/// <summary>
		/// Selected list and password as stored in the connection; an ID of -1 means nothing is
		/// selected.
		/// </summary>
		private string passwordstatePasswordListName;
		private int passwordstatePasswordListID;
		private string passwordstatePasswordName;
		private int passwordstatePasswordID;

		/// <summary>
		/// Custom image of the selected list as taken from RDMPasswordList.CustomImage;
		/// SaveInConnection copies it into the connection.
		/// </summary>
		private string Base64Image { get; set; }

		// ReSharper disable InconsistentNaming

		[Builder.Object]
		private Button butRefreshPassword;
		
		[Builder.Object]
		private Button butSelectPassword;
		
		[Builder.Object]
		private Button butSelectPasswordList;
		
		[Builder.Object]
		private Button butRefreshPasswordList;
		
		[Builder.Object]
		private ComboBox cbAPIMode;
		
		[Builder.Object]
		private CheckButton chkUseMyAccount;
		
		[Builder.Object]
		private CheckButton chkUseDefaultCreds;
		
		[Builder.Object]
		private CheckButton chkAlwaysPromptList;

		[Builder.Object]
		private Entry txtWebURL;
		
		[Builder.Object]
		private Entry txtAPIKey;
		
		[Builder.Object]
		private Entry txtUsername;
		
		[Builder.Object]
		private Entry txtDomain;
		
		[Builder.Object]
		private Entry txtPasswordList;
		
		[Builder.Object]
		private Entry txtPassword;
		
		[Builder.Object]
		private Grid gridAPIKey;
		
		[Builder.Object]
		private Grid gridIntegrated;
		
		[Builder.Object]
		private Image imgPasswordList;
		
		[Builder.Object]
		private SizeGroup groupWinLogon;
		
		[Builder.Object]
		private SizeGroup groupAPIKey;
		
		[Builder.Object]
		private SizeGroup groupMyAccount;
		
		[Builder.Object]
		private SpinButton sbPort;
		
		[Builder.Object]
		private Stack stackAPIMode;

		// ReSharper restore InconsistentNaming
		
		public PasswordStateCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
			: base(engine, connection, connectionEditMode, SourceFile())
		{
			new PasswordVisibilityButton(Builder.GetRawOwnedObject("butWindowsPassword"));
			// The password entry is created before LoadSettings runs, because LoadSettings writes
			// the stored password into it.
			this.txtWindowsPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtWindowsPassword"), this.Builder.GetObject("butWindowsPassword") as Button) { TouchConnection = this.Connection };

			LoadSettings();
		}

		/// <summary>
		/// Returns null when no API mode row is active in the combo box; otherwise every field is
		/// taken from the widgets as they are at the moment of the call.
		/// </summary>
		private CredentialsConnection Credentials
		{
			get
			{
				CredentialsConnection credentials = new CredentialsConnection();

				TreeIter IterAPIMode;

				if (!this.cbAPIMode.GetActiveIter(out IterAPIMode))
				{
					return null;
				}

				credentials.PasswordstateAPIMode = (PasswordStateApiMode) this.cbAPIMode.Model.GetValue(IterAPIMode, COLUMN_APIMODE_VALUE);
				credentials.PasswordstatePort = this.sbPort.ValueAsInt;
				credentials.PasswordstateWebUrl = this.txtWebURL.Text;
				credentials.PasswordstateAPIKey = this.txtAPIKey.Text;
				credentials.PasswordstateUsername = this.txtUsername.Text;
				credentials.PasswordstateDomain = this.txtDomain.Text;
				credentials.PasswordstatePassword = this.txtWindowsPassword.Password;
				credentials.PasswordstatePasswordListName = this.passwordstatePasswordListName;
				credentials.PasswordstatePasswordListID = this.passwordstatePasswordListID;
				credentials.PasswordstatePasswordName = this.passwordstatePasswordName;
				credentials.PasswordstatePasswordID = this.passwordstatePasswordID;

				// These two lines replace the names set just above: the text box values are used,
				// or empty strings when prompting for the list is on.
				credentials.PasswordstatePasswordListName = !this.chkAlwaysPromptList.Active ? this.txtPasswordList.Text : string.Empty;
				credentials.PasswordstatePasswordName = !this.chkAlwaysPromptList.Active ? this.txtPassword.Text : string.Empty;
				credentials.PasswordStateUseDefaultCredentials = this.chkUseDefaultCreds.Active;
				credentials.PasswordstateUseMyAccountSettings = this.chkUseMyAccount.Active;
				credentials.PromptForCredential = this.chkAlwaysPromptList.Active;

				return credentials;
			}
		}

		private string Url
		{
			get
			{
				try
				{
					var url = $"{this.txtWebURL.Text}:{this.sbPort.ValueAsInt}";

					if (string.IsNullOrEmpty(this.txtWebURL.Text) || !System.Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out Uri _))
					{
						return string.Empty;
					}

					return url;
				}
				catch (Exception)
				{
					return string.Empty;
				}
			}
		}
		
		/// <summary>
		/// Validation and the API mode check both run before any write, so a false return leaves
		/// connectionToSave unchanged.
		/// </summary>
		public override bool SaveInConnection(Connection connectionToSave)
		{
			if (!ValidateSettings())
			{
				return false;
			}

			TreeIter IterAPIMode;

			if (!this.cbAPIMode.GetActiveIter(out IterAPIMode))
			{
				return false;
			}

			connectionToSave.Credentials.PasswordstateAPIMode = (PasswordStateApiMode) this.cbAPIMode.Model.GetValue(IterAPIMode, COLUMN_APIMODE_VALUE);
			connectionToSave.Credentials.PasswordstatePort = this.sbPort.ValueAsInt;
			connectionToSave.Credentials.PasswordstateWebUrl = this.txtWebURL.Text;
			connectionToSave.Credentials.PasswordstateAPIKey = this.txtAPIKey.Text;
			connectionToSave.Credentials.PasswordstateUsername = this.txtUsername.Text;
			connectionToSave.Credentials.PasswordstateDomain = this.txtDomain.Text;
			connectionToSave.Credentials.PasswordstatePassword = this.txtWindowsPassword.Password;

			// With prompting on, both selections are reset first, so the IDs copied below are -1
			// and the names are empty.
			if (this.chkAlwaysPromptList.Active)
			{
				SetPassword(null);
				SetPasswordList(null);
			}

			connectionToSave.Credentials.PasswordstatePasswordListName = !this.chkAlwaysPromptList.Active ? this.txtPasswordList.Text : string.Empty;
			connectionToSave.Credentials.PasswordstatePasswordName = !this.chkAlwaysPromptList.Active ? this.txtPassword.Text : string.Empty;
			connectionToSave.Credentials.PasswordStateUseDefaultCredentials = this.chkUseDefaultCreds.Active;
			connectionToSave.Credentials.PasswordstateUseMyAccountSettings = this.chkUseMyAccount.Active;
			connectionToSave.Credentials.PromptForCredential = this.chkAlwaysPromptList.Active;
			
			connectionToSave.Credentials.PasswordstatePasswordListName = this.passwordstatePasswordListName;
			connectionToSave.Credentials.PasswordstatePasswordListID = this.passwordstatePasswordListID;
			connectionToSave.Credentials.PasswordstatePasswordName = this.passwordstatePasswordName;
			connectionToSave.Credentials.PasswordstatePasswordID = this.passwordstatePasswordID;
			connectionToSave.Credentials.PasswordstatePasswordListCustomImage = this.Base64Image;

			return true;
		}

		private void LoadSettings()
		{
			this.sbPort.Value = this.Connection.Credentials.PasswordstatePort;
			this.txtWebURL.Text = this.Connection.Credentials.PasswordstateWebUrl;
			this.txtAPIKey.Text = this.Connection.Credentials.PasswordstateAPIKey;
			this.txtUsername.Text = this.Connection.Credentials.PasswordstateUsername;
			this.txtDomain.Text = this.Connection.Credentials.PasswordstateDomain;
			this.txtWindowsPassword.Password = this.Connection.Credentials.PasswordstatePassword;
			this.txtPasswordList.Text = this.Connection.Credentials.PasswordstatePasswordListName;
			this.txtPassword.Text = this.Connection.Credentials.PasswordstatePasswordName;
			this.chkUseDefaultCreds.Active = this.Connection.Credentials.PasswordStateUseDefaultCredentials;
			this.chkUseMyAccount.Active = this.Connection.Credentials.PasswordstateUseMyAccountSettings;
			this.chkAlwaysPromptList.Active = this.Connection.Credentials.PromptForCredential;

			this.passwordstatePasswordListName = this.Connection.Credentials.PasswordstatePasswordListName;
			this.passwordstatePasswordListID = this.Connection.Credentials.PasswordstatePasswordListID;
			this.passwordstatePasswordName = this.Connection.Credentials.PasswordstatePasswordName;
			this.passwordstatePasswordID = this.Connection.Credentials.PasswordstatePasswordID;
			this.Base64Image = this.Connection.Credentials.PasswordstatePasswordListCustomImage;

			// A list ID of -1 hides the icon; otherwise an RDMPasswordList is built only to render
			// the stored custom image.
			if (Connection.Credentials.PasswordstatePasswordListID == -1)
			{
				this.passwordListImage = null;
				this.imgPasswordList.Visible = false;
			}
			else
			{
				this.passwordListImage = new RDMPasswordList { CustomImage = this.Connection.Credentials.PasswordstatePasswordListCustomImage }.Image;
				this.imgPasswordList.Pixbuf = this.passwordListImage.ToPixbuf();
				this.imgPasswordList.Visible = true;
			}

			// Fills the combo box with localized enum values and selects the one that equals the
			// stored mode.
			this.cbAPIMode.PopulateLocalized<PasswordStateApiMode>(value => value == this.Connection.Credentials.PasswordstateAPIMode);
		}

		private void OnShowPasswordGenerator(object sender, EventArgs args)
		{
			// A null result from the generator keeps the current password.
			this.txtWindowsPassword.Password = UIManager.ShowPasswordGenerator(true) ?? this.txtWindowsPassword.Password;
		}

		/// <summary>
		/// A null password or an ID of -1 clears the selection; otherwise the password's ToString
		/// value is used as both the stored name and the shown name.
		/// </summary>
		private void SetPassword(RDMPassword password)
		{
			if (password == null || password.PasswordID == -1)
			{
				this.passwordstatePasswordID = -1;
				this.passwordstatePasswordName = string.Empty;
				this.txtPassword.Text = string.Empty;
				return;
			}

			this.passwordstatePasswordID = password.PasswordID;
			this.passwordstatePasswordName = password.ToString();
			this.txtPassword.Text = password.ToString();
		}

		/// <summary>
		/// A null list clears both the list and the password, and hides the icon.
		/// </summary>
		private void SetPasswordList(RDMPasswordList passwordList)
		{
			if (passwordList == null)
			{
				this.passwordstatePasswordListID = -1;
				this.passwordstatePasswordListName = string.Empty;
				this.passwordListImage = null;
				this.passwordstatePasswordID = -1;
				this.passwordstatePasswordName = string.Empty;
				this.txtPasswordList.Text = string.Empty;
				this.txtPassword.Text = string.Empty;
				this.imgPasswordList.Pixbuf = null;
				this.imgPasswordList.Visible = false;
				return;
			}

			// A password belongs to its list, so it is dropped when a different list is chosen;
			// e.g. refreshing list 7 while 7 is selected keeps the password, but choosing list 8
			// resets it to -1.
			if (this.passwordstatePasswordListID != passwordList.PasswordListID || passwordList.PasswordListID == -1)
			{
				this.passwordstatePasswordID = -1;
				this.passwordstatePasswordName = string.Empty;
			}

			// The list fields are reset before the ID check below, so a list with ID -1 ends up as
			// no selection.
			this.passwordstatePasswordListID = -1;
			this.passwordstatePasswordListName = string.Empty;
			this.passwordListImage = null;

			if (passwordList.PasswordListID != -1)
			{
				this.passwordstatePasswordListID = passwordList.PasswordListID;
				this.passwordstatePasswordListName = passwordList.ToString();
				// The custom image is written straight into the edited connection here, as well as
				// into Base64Image.
				this.Connection.Credentials.PasswordstatePasswordListCustomImage = passwordList.CustomImage;
				this.Base64Image = passwordList.CustomImage;
				this.passwordListImage = passwordList.Image;
				this.txtPasswordList.Text = passwordList.ToString();
				this.imgPasswordList.Pixbuf = this.passwordListImage.ToPixbuf();
				this.imgPasswordList.Visible = true;
			}
		}

		/// <summary>
		/// Asks the server whether the API key is a password-list key. The answer is cached for the
		/// current key, URL and port, so repeated calls with unchanged fields skip the server.
		/// </summary>
		private bool VerifyIsPasswordListKey()
		{
			try
			{
				if (this.lastKeyCheckCredential != null &&
				    lastKeyCheckCredential.PasswordstateAPIKey == this.txtAPIKey.Text &&
				    lastKeyCheckCredential.PasswordstateWebUrl == this.txtWebURL.Text &&
				    lastKeyCheckCredential.PasswordstatePort == this.sbPort.ValueAsInt)
				{
					return this.lastKeyCheckValue;
				}

				// Takes the current widget values, on which the cache is keyed.
				this.lastKeyCheckCredential = this.Credentials;

				RDMAPIKeyType result = new PasswordstateReader(this.lastKeyCheckCredential).GetRDMAPIKeyType();

				this.lastKeyCheckValue = result.IsPasswordListKey;

				return this.lastKeyCheckValue;
			}
			catch
			{
				// To be safe, any error should act as if it were a PasswordList
				this.lastKeyCheckValue = true;
				return true;
			}
		}

		private void OnButApiKeyHelp(object sender, EventArgs args)
		{
			if (string.IsNullOrEmpty(this.Url))
			{
				return;
			}
			WebBrowserService.OpenBrowser(this.Url + "/api/#Authentication");
		}

		private void OnButBrowsePasswordLists(object sender, EventArgs args)
		{
			if (!ValidateSettings())
			{
				return;
			}

			// Reject clears the list, Ok applies the chosen list, and any other response leaves
			// the selection as it was; the window is disposed after Run returns.
			SelectPasswordStateListEntryWindow window = new SelectPasswordStateListEntryWindow(Engine, Credentials);
			{
				ResponseType result = (ResponseType)window.Run();

				if (result == ResponseType.Reject)
				{
					SetPasswordList(null);
				}
				else if (result == ResponseType.Ok)
				{
					SetPasswordList(window.CurrentPasswordList);
				}
			}
			window.Dispose();
		}

		private void butBrowsePasswordsClick(object sender, EventArgs args)
		{
			if (!ValidateSettings())
			{
				return;
			}

			// Unlike the list window, this window is given only the credentials and not the
			// engine.
			SelectPasswordstatePasswordEntryWindow window = new SelectPasswordstatePasswordEntryWindow(Credentials);
			{
				var result = (ResponseType)window.Run();

				if (result == ResponseType.Reject)
				{
					SetPassword(null);
				}
				else if (result == ResponseType.Ok)
				{
					SetPassword(window.CurrentPassword);
				}
			}
			window.Dispose();
		}

		private void OnPromptWithListChanged(object sender, EventArgs args)
		{
			// The chained assignment gives all six widgets the same value, so each of them is
			// disabled while prompting is on.
			this.txtPassword.Sensitive = this.txtPasswordList.Sensitive = this.butRefreshPassword.Sensitive = this.butRefreshPasswordList.Sensitive = this.butSelectPassword.Sensitive = this.butSelectPasswordList.Sensitive = !this.chkAlwaysPromptList.Active;
		}

		/// <summary>
		/// Shows an error and returns false when the URL is empty. The API key is required only
		/// when the active mode is ApiKey; if no mode is active, the key check is skipped.
		/// </summary>
		private bool ValidateSettings()
		{
			if (string.IsNullOrEmpty(this.txtWebURL.Text))
			{
				Kernel.UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired);
				return false;
			}

			TreeIter IterAPIMode;

			if (string.IsNullOrEmpty(txtAPIKey.Text) && this.cbAPIMode.GetActiveIter(out IterAPIMode) && ((PasswordStateApiMode) this.cbAPIMode.Model.GetValue(IterAPIMode, COLUMN_APIMODE_VALUE)) == PasswordStateApiMode.ApiKey)
			{
				Kernel.UIService.ShowErrorMessage(MsgResources.PasswordstateApiKeyIsRequired);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Does nothing while prompting is on, since the password fields are then disabled.
		/// </summary>
		private void OnButClearPassword(object sender, EventArgs args)
		{
			if (this.chkAlwaysPromptList.Active)
			{
				return;
			}
			this.passwordstatePasswordName = string.Empty;
			this.passwordstatePasswordID = -1;
			this.txtPassword.Text = string.Empty;
		}

		private void OnButClearPasswordList(object sender, EventArgs args)
		{
			// VerifyIsPasswordListKey is evaluated first and may contact the server; a
			// password-list key, or any error during that check, prevents clearing the list.
			if (this.VerifyIsPasswordListKey() || this.chkAlwaysPromptList.Active)
			{
				return;
			}
			this.passwordstatePasswordListName = string.Empty;
			this.passwordstatePasswordListID = -1;
			this.passwordstatePasswordName = string.Empty;
			this.passwordstatePasswordID = -1;
			this.passwordListImage = null;
			this.txtPasswordList.Text = string.Empty;
			this.txtPassword.Text = string.Empty;
			this.imgPasswordList.Pixbuf = null;
			this.imgPasswordList.Visible = false;
		}

		private void OnButOpenWebsite(object sender, EventArgs args)
		{
			if (string.IsNullOrEmpty(this.Url))
			{
				return;
			}

			WebBrowserService.OpenBrowser(this.Url);
		}

		private void OnButRefreshPasswordLists(object sender, EventArgs args)
		{
			if (!ValidateSettings())
			{
				return;
			}

			PasswordstateReader reader = new PasswordstateReader(Credentials);

			// Reads the selected list again by its current ID; because the ID is the same,
			// SetPasswordList keeps the selected password.
			this.SetPasswordList(reader.GetPasswordList(this.passwordstatePasswordListID));
		}

		private void OnButRefreshPasswords(object sender, EventArgs args)
		{
			if (!ValidateSettings())
			{
				return;
			}

			PasswordstateReader reader = new PasswordstateReader(Credentials);

			this.SetPassword(reader.GetPassword(this.passwordstatePasswordID));
		}

		private void OnButValidate(object sender, EventArgs args)
		{
			if (!ValidateSettings())
			{
				return;
			}

			PasswordstateReader reader = new PasswordstateReader(Credentials);

			// On failure, a message is shown only when the reader recorded LastError.
			if (reader.Validate())
			{
				Kernel.UIService.ShowMessage(MsgResources.ValidationSuccessful);
			}
			else if(reader.LastError != null)
			{
				Kernel.UIService.ShowErrorMessage(reader.LastError.Message);
			}
		}

		private void OnMyAccountToggle(object sender, EventArgs args)
		{
			foreach (var widget in this.groupMyAccount.Widgets)
			{
				// The account fields stay editable only while neither the default-credentials box
				// nor the my-account box is checked.
				widget.Sensitive = !this.chkUseDefaultCreds.Active && !this.chkUseMyAccount.Active;
			}
		}

		private void OnAPIModeChanged(object sender, EventArgs args)
		{
			if (!cbAPIMode.GetActiveIter(out TreeIter iter))
			{
				return;
			}

			// WinLogon shows the WinLogon group and the integrated grid; every other mode shows
			// the API key group and grid.
			bool isWinLogon = ((PasswordStateApiMode)this.cbAPIMode.Model.GetValue(iter, COLUMN_APIMODE_VALUE)) == PasswordStateApiMode.WinLogon;

			this.groupWinLogon.Widgets.ForEach(widget => { widget.Visible = isWinLogon; });
			this.groupAPIKey.Widgets.ForEach(widget => { widget.Visible = !isWinLogon; });

			this.stackAPIMode.SetVisibleChildFull(isWinLogon ? "gridIntegrated" : "gridAPIKey", StackTransitionType.None);
		}
	}
}
