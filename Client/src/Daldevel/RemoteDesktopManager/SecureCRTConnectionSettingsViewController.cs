/*
 * Edits the settings of a SecureCRT add-on connection whose options are stored as XML in the
 * connection's AddOn.Properties. ConfigurationModel parses that XML lazily on first access, and
 * OnBeforeOKClick serializes the model back. AwakeFromNib binds the password controls and observes
 * the credential source and the connect mode. Those observers toggle the password field's
 * editability, clear credentials or the shared-sessions directory, and switch the tab. The session
 * picker scans a sessions folder for .ssh2 files and offers them in a list sheet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Core;
using Foundation;

using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;


namespace Daldevel.RemoteDesktopManager
{
	[EditorForAddOn(typeof(SecureCRTAddOn))]
	[Register("SecureCRTConnectionSettingsViewController")]
	public class SecureCRTConnectionSettingsViewController : BaseSettingsViewController
	{
		#region Member
		SecureCRTConfigurationModel _configurationModel;
		#endregion

		#region Constructor
		public SecureCRTConnectionSettingsViewController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created from unmanaged code
		[Export("initWithCoder:")]
		public SecureCRTConnectionSettingsViewController (NSCoder coder) : base(coder)
		{
		}

		public SecureCRTConnectionSettingsViewController(AddOnConnectionTypeDescriptor descriptor)
			: base(descriptor, "SecureCRTConnectionSettingsView", NSBundle.MainBundle)
		{
		}
		#endregion

		[Export ("configurationModel")]
		public SecureCRTConfigurationModel ConfigurationModel
		{
			get
			{
				if (this._configurationModel == null) {
					// Starts from an empty configuration, replaced when Properties holds XML. The
					// result is cached, so later changes to Properties are not reread.
					this._configurationModel = new SecureCRTConfigurationModel (new SecureCRTConfiguration ());
					if (!string.IsNullOrEmpty (this.ConnectionModel.Connection.AddOn.Properties))
					{
						this._configurationModel = new SecureCRTConfigurationModel(SecureCRTConfiguration.FromXml (this.ConnectionModel.Connection.AddOn.Properties));
					}
				}
				return this._configurationModel;
			}
		}

		private bool _isDefaultCredential = false;
		[Export ("isDefaultCredential")]
		public bool IsDefaultCredential
		{
			get { return this._isDefaultCredential; }
			set
			{
				WillChangeValue ("isDefaultCredential");
				this._isDefaultCredential = value;
				DidChangeValue ("isDefaultCredential");
			}
		}

		public new SecureCRTConnectionSettingsView View
		{
			get { return (SecureCRTConnectionSettingsView)base.View; }
		}

		[Export("waitDelay")]
		public NSNumber WaitDelay
		{
			get { return (NSNumber)this.ConfigurationModel.WaitDelay; }
			set
			{
				WillChangeValue("waitDelay");
				// A null value from the control is ignored, leaving the delay as it was, though
				// change notifications still fire.
				if (value != null)
				{
					this.ConfigurationModel.WaitDelay = value.Int32Value;
				}
				DidChangeValue("waitDelay");
			}
		}

		string SelectSessionPath
		{
			get
			{
				// Local mode, or no shared directory set, falls back to the add-on's local session
				// folder.
				if (ConfigurationModel.SecureCRTConfiguration.ConnectMode == SecureCRTConnectMode.LocalSession || string.IsNullOrEmpty(this.ConfigurationModel.SharedSessionsDirectory))
					return SecureCRTAddOn.LocalSessionFolder;
				return this.ConfigurationModel.SharedSessionsDirectory;
			}
		}

		[Export("isSharedSession")]
		bool IsSharedSession
		{
			get
			{
				// StartOrAttach always counts as shared and AttachOnly never does; any other mode
				// is shared only when a shared-sessions directory is set.
				if (ConfigurationModel.SecureCRTConfiguration.ConnectMode == SecureCRTConnectMode.SharedSessionStartOrAttach)
					return true;
				if (ConfigurationModel.SecureCRTConfiguration.ConnectMode == SecureCRTConnectMode.SharedSessionAttachOnly)
					return false;
				return !string.IsNullOrEmpty(this.ConfigurationModel.SharedSessionsDirectory);
			}
		}

		/// <summary>
		/// Tells key-value observing to recompute isSharedSession when the connect mode changes,
		/// since the property has no setter to raise notifications itself.
		/// </summary>
		[Export("keyPathsForValuesAffectingIsSharedSession")]
		public static NSSet KeyPathForValuesAffectingIsSharedSession() 
		{
			return new NSSet("configurationModel.SecureCRTConfiguration.ConnectMode");
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			pvPassword.ShowOptionButton = false;
			pvPassword.ShowToggleButton = true;
			// The model is updated on every keystroke rather than when editing ends.
			pvPassword.TextField.Bind("stringValue", this.ConfigurationModel, "Password", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
			// Editability follows isDefaultCredential, which OnObservePanelChange maintains.
			pvPassword.Bind("editable", this, "isDefaultCredential", null);
			pvPassword.Bind("value", this.ConnectionModel, "value", null);
			pvqPassword.Bind("Password", this.ConfigurationModel, "Password", null);
			// The Initial option runs each handler once immediately, so the credential flag and
			// selected tab match the loaded model before any user change.
			ObservingHandler.StartObserving (ConnectionModel, "CredentialSource", NSKeyValueObservingOptions.Initial, OnObservePanelChange);
			ObservingHandler.StartObserving (ConfigurationModel, "SecureCRTConfiguration.ConnectMode", NSKeyValueObservingOptions.Initial, OnConnectModePanelChange);
			SelectTabItem ();
		}

		void OnConnectModePanelChange (string key, NSObject sender, NSDictionary change)
		{
			this.SelectTabItem ();
			// Clearing the directory here also makes IsSharedSession false for LocalSession, whose
			// result depends on it.
			if (this.ConfigurationModel.SecureCRTConfiguration.ConnectMode != SecureCRTConnectMode.SharedSessionStartOrAttach)
				this.ConfigurationModel.SharedSessionsDirectory = string.Empty;
		}
		void OnObservePanelChange (string key, NSObject sender, NSDictionary change)
		{
			// Credentials typed here are kept only for the Default source; any other source wipes
			// the user name and password in the configuration.
			IsDefaultCredential = this.ConnectionModel.CredentialSourceModeValue.Value == CredentialSourceMode.Default;
			if (!IsDefaultCredential)
			{
				ConfigurationModel.UserName = string.Empty;
				ConfigurationModel.Password = string.Empty;
			}
		}

		List<string> GetAvaillableSessions (string rootFolder)
		{
			if (string.IsNullOrEmpty(rootFolder))
				return null;
			// Sessions are searched in a Sessions subfolder of the expanded root. Null means no
			// root or no such folder, which differs from an empty list.
			rootFolder = System.IO.Path.Combine(VariableManager.ExpandVariables(rootFolder), "Sessions");
			if (!System.IO.Directory.Exists(rootFolder))
				return null;
			var sessions = new List<string>();
			foreach (var file in System.IO.Directory.GetFiles(rootFolder, "*.*", System.IO.SearchOption.AllDirectories))
			{
				if (!string.IsNullOrEmpty(file))
				{
					var extension = StringUtils.NullToEmpty(System.IO.Path.GetExtension(file));
					// Comparisons are case-insensitive: only .ssh2 files count, and the
					// __session_status__ and __preferences__ files are skipped.
					if (extension.ToUpper() != ".SSH2")
						continue;
					var file_name = StringUtils.NullToEmpty(System.IO.Path.GetFileName(file));
					if (file_name.ToUpper() == "__SESSION_STATUS__.SSH2")
						continue;
					if (file_name.ToUpper() == "__PREFERENCES__.SSH2")
						continue;
					// The name is the path relative to the Sessions folder without its extension,
					// e.g. root/Sessions/lab/router.ssh2 gives lab/router with the platform's
					// separator.
					var session = file.Substring(rootFolder.Length + 1);
					session = session.Remove(session.Length - extension.Length);
					if (!string.IsNullOrEmpty(session))
						sessions.Add(session);
				}
			}
			return sessions;
		}

		string GetSessionNameFromList (string rootFolder)
		{
			// Returns null when the folder is missing, holds no sessions, the sheet is cancelled
			// or no row is selected.
			var dt = new DataTable();
			dt.Columns.Add(new DataColumn("SessionName"));
			var sessions = this.GetAvaillableSessions(rootFolder);
			if (sessions == null)
				return null;
			foreach (var session in sessions)
			{
				if (string.IsNullOrEmpty(session))
					continue;
				dt.Rows.Add(new object[] { session });
			}
			if (dt.Rows.Count == 0)
				return null;
			var columnBinding = new ColumnBinding[]
			{
				new ColumnBinding { Name = "SessionName", HeaderText = UIResources.gbChooseSessionName, DataPropertyName = "SessionName", Width = 250 }
			};
			var chooseSessionNameViewController = new SelectFromListViewController(dt, columnBinding);
			if (DialogHelper.RunSheetForController(chooseSessionNameViewController) == DialogResult.OK)
			{
				var currentRow = chooseSessionNameViewController.ListModel.CurrentRow;
				if (currentRow == null)
					return null;
				return (string)currentRow["SessionName"];
			}
			return null;
		}

		void SelectTabItem ()
		{
			switch (ConfigurationModel.SecureCRTConfiguration.ConnectMode)
			{
				case SecureCRTConnectMode.LocalSession:
				case SecureCRTConnectMode.SharedSessionStartOrAttach:
					// Local and start-or-attach modes share the first tab, attach-only uses the
					// second; any other mode leaves the current tab selected.
					this.tabView.SelectAt (0);
					break;
				case SecureCRTConnectMode.SharedSessionAttachOnly:
					this.tabView.SelectAt (1);
					break;
			}
		}

		[Outlet]
		RDMPasswordView pvPassword { get; set; }

		[Outlet]
		PasswordQualityView pvqPassword { get; set; }

		[Outlet]
		NSTabView tabView { get; set; }

		[Action("butSelectConfigPathClick:")]
		void butSelectConfigPathClick(NSObject sender)
		{
			var dialog = new NSOpenPanel() {
				CanChooseDirectories = true,
				CanCreateDirectories = true,
				CanChooseFiles = false,
				ReleasedWhenClosed = true,
			};

			dialog.BeginSheet(this.View.Window, _ => {
				// 1 is the panel's OK response; otherwise the directory is unchanged.
				if (_ == 1) {
					this.ConfigurationModel.SharedSessionsDirectory =dialog.Url.Path;
				}
			});
		}

		[Action("butSelectSessionClick:")]
		void butSelectSessionClick(NSObject sender)
		{
			var sessionName = this.GetSessionNameFromList (this.SelectSessionPath);
			// A cancelled or empty pick keeps the existing session name.
			if (string.IsNullOrEmpty (sessionName))
				return;
			this.ConfigurationModel.SessionName = sessionName;
		}
		/// <summary>
		/// Disposes each outlet and sets it to null so later checks see it as released.
		/// </summary>
		private void DisposeWindow()
		{
			if (this.pvPassword != null) {
				this.pvPassword.Dispose();
				this.pvPassword = null;
			}
			if (this.pvqPassword != null) {
				this.pvqPassword.Dispose();
				this.pvqPassword = null;
			}
			if (this.tabView != null) {
				this.tabView.Dispose();
				this.tabView = null;
			}
		}

		public override bool OnBeforeOKClick ()
		{
			// Writes the whole configuration back as XML before base validation; this is the only
			// place in this class where the parsed model reaches the connection.
			this.ConnectionModel.Connection.AddOn.Properties = this.ConfigurationModel.ToXml ();
			return base.OnBeforeOKClick ();
		}
	}

	/// <summary>
	/// Registered view class that only adds the native-handle and coder constructors to BaseView.
	/// </summary>
	[Register ("AddOnConnectionSettingsView")]
	public class AddOnConnectionSettingsView : BaseView
	{

		#region Constructor
		public AddOnConnectionSettingsView (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created from unmanaged code
		[Export("initWithCoder:")]
		public AddOnConnectionSettingsView (NSCoder coder) : base (coder)
		{
		}
		#endregion //Constructor
	}
}
