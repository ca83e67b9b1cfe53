/*
 * Edits a connection's SecureCRT add-on settings. The settings are stored as XML in the
 * connection's add-on properties. They are parsed into a configuration model on first access and
 * written back as XML when OK is clicked. The connect mode chooses the visible tab, and any mode
 * other than Shared clears the shared sessions directory. A session name is picked from the .ini
 * files under the Sessions folder of the current root, shown in a list sheet. The credential
 * source mode enables the password field, and any source other than the connection's own settings
 * clears the stored user name and password.
 */
using System;

using AppKit;
using Foundation;

using RemoteDesktopManager.AddOn;

using Client;

using Client.Controls;

using Core;

using Client.Scaffolds;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// SecureCRT connection settings view controller.
    /// </summary>
    [Register("SecureCRTConnectionSettingsViewController")]
    [EditorForAddOn(typeof(SecureCRTAddOn))]
    public class SecureCRTConnectionSettingsViewController : BaseSettingsViewController
    {

        #region Properties

        /// <summary>
        /// Backing field for ConfigurationModel; it stays null until the getter first runs.
        /// </summary>
        private SecureCRTConfigurationModel configurationModel;

        /// <summary>
        /// Backing field for IsDefaultCredential; the password view's isEnabled binding reads it.
        /// </summary>
        private bool isDefaultCredential;

        [Outlet]
        RDMPasswordView pvPassword { get; set; }

        [Outlet]
        PasswordQualityView pvqPassword { get; set; }

        [Outlet]
        NSTabView tabView { get; set; }

        [Export("configurationModel")]
        public SecureCRTConfigurationModel ConfigurationModel
        {
            get
            {
                if (configurationModel == null)
                {
                    // A default configuration is built first, so an empty or null Properties
                    // string still gives a usable model. ConnectionModel must already be set when
                    // this first runs.
                    this.configurationModel = new SecureCRTConfigurationModel(new SecureCRTConfiguration());
                    if (!string.IsNullOrEmpty(this.ConnectionModel.Connection.AddOn.Properties))
                    {
                        // Stored properties replace the default with the configuration parsed by
                        // FromXml; OnBeforeOKClick writes them back with ToXml.
                        this.configurationModel = new SecureCRTConfigurationModel(SecureCRTConfiguration.FromXml(this.ConnectionModel.Connection.AddOn.Properties));
                    }
                }
				return configurationModel;
            }
        }

        [Export("isDefaultCredential")]
        public bool IsDefaultCredential
        {
            get
            {
                return isDefaultCredential;
            }
            set
            {
                // Manual KVO notifications let the isEnabled binding on pvPassword see the change.
                WillChangeValue("isDefaultCredential");
                this.isDefaultCredential = value;
                DidChangeValue("isDefaultCredential");
            }
        }

        private string SessionsRootFolder
        {
            get
            {
                // Local mode always uses the local session folder. The other modes fall back to it
                // when no shared directory is set.
                if (this.ConfigurationModel.SecureCRTConfiguration.ConnectMode == SecureCRTConnectMode.Local || string.IsNullOrEmpty(this.ConfigurationModel.SharedSessionsDirectory))
                {
                    return SecureCRTAddOn.LocalSessionFolder;
                }
                return this.ConfigurationModel.SharedSessionsDirectory;
            }
        }

        public SecureCRTConnectionSettingsView View
        {
            get
            {
                return (SecureCRTConnectionSettingsView)base.View;
            }
        }

        [Export("waitDelay")]
        public NSNumber WaitDelay
        {
            get
            {
                return this.ConfigurationModel.WaitDelay;
            }
            set
            {
                WillChangeValue("waitDelay");
                // A null value from the binding leaves the stored delay unchanged, but observers
                // are still notified.
                if (value != null)
                {
                    this.ConfigurationModel.WaitDelay = value.Int32Value;
                }
                DidChangeValue("waitDelay");
            }
        }

        [Export("isSharedSession")]
        bool IsSharedSession
        {
            get
            {
                // Shared mode gives true and Pipe mode gives false. Any other mode, such as Local,
                // counts as shared only when a shared sessions directory is set.
                if (this.ConfigurationModel.SecureCRTConfiguration.ConnectMode == SecureCRTConnectMode.Shared)
                    return true;

                if (this.ConfigurationModel.SecureCRTConfiguration.ConnectMode == SecureCRTConnectMode.Pipe)
                    return false;

                return !string.IsNullOrEmpty(this.ConfigurationModel.SharedSessionsDirectory);
            }
        }

        #endregion

        #region Constructor

        public SecureCRTConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecureCRTConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public SecureCRTConnectionSettingsViewController(AddOnConnectionTypeDescriptor descriptor) : base(descriptor, "SecureCRTConnectionSettingsView", NSBundle.MainBundle)
        {
        }

        #endregion

        #region Actions

        [Action("butSelectConfigPathClick:")]
        void ButSelectConfigPathClick(NSObject sender)
        {
			// The panel lets the user pick or create a folder but not a file.
			var dlg = new NSOpenPanel
            {
                CanChooseDirectories = true,
                CanCreateDirectories = true,
                CanChooseFiles = false,
                ReleasedWhenClosed = true
            };

			dlg.BeginSheet(this.View.Window, (result) => 
			{
				// 1 is the sheet's OK response; on cancel the directory is left as it was.
				if (result == 1)
				{
                    this.ConfigurationModel.SharedSessionsDirectory = dlg.Url.Path;
				}
			});
		}

        [Action("butSelectSessionClick:")]
        void ButSelectSessionClick(NSObject sender)
        {
			// Returns null or empty when the folder has no sessions or the user cancels; the
			// current session name is then kept.
			var sessionName = this.SelectSessionName(this.SessionsRootFolder);
            if (string.IsNullOrEmpty(sessionName))
            {
                return;
            }

			this.ConfigurationModel.SessionName = sessionName;
        }

        #endregion

		#region Methods

		void ReleaseDesignerOutlets ()
		{
			// Each outlet is disposed and set to null so no stale native reference stays behind.
			if (this.pvPassword != null) {
				this.pvPassword.Dispose ();
				this.pvPassword = null;
			}

			if (this.pvqPassword != null) {
				this.pvqPassword.Dispose ();
				this.pvqPassword = null;
			}

			if (this.tabView != null)
			{
				this.tabView.Dispose();
				this.tabView = null;
			}

		}

        /// <summary>
        /// Keys the path for values affecting is shared session.
        /// </summary>
        /// <returns>The path for values affecting is shared session.</returns>
        [Export("keyPathsForValuesAffectingIsSharedSession")]
		public static NSSet KeyPathForValuesAffectingIsSharedSession()
		{
            // KVO finds this method by the name keyPathsForValuesAffecting plus the capitalised
            // key. A change to configurationModel.sharedSessionsDirectory then also notifies
            // observers of isSharedSession.
            return new NSSet(new string[] { "configurationModel.sharedSessionsDirectory" });
        }

        /// <summary>
        /// Called when os loading from .nib file
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.pvPassword.ShowOptionButton = false;
            this.pvPassword.ShowToggleButton = true;
            // ContinuouslyUpdatesValue pushes each keystroke into the model's password, not only
            // the final value when editing ends.
            this.pvPassword.TextField.Bind("value", this.ConfigurationModel, "password", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
            this.pvPassword.Bind("isEnabled", this, "isDefaultCredential");
			this.pvPassword.Bind("defaultValue", this.ConnectionModel, "defaultValue");
            this.pvqPassword.Bind("password", this.ConfigurationModel, "password");

			// NSKeyValueObservingOptions.Initial makes both handlers run once at once. This sets
			// IsDefaultCredential and selects the tab before any change happens.
			this.ObservingHandler.StartObserving(this.ConnectionModel, "credentialSourceMode", NSKeyValueObservingOptions.Initial, this.OnCredentialSourceModeValueChanged);
			this.ObservingHandler.StartObserving(this.ConfigurationModel, "secureCRTConfiguration.connectMode", NSKeyValueObservingOptions.Initial, this.OnSessionPathChanged);

			this.PopulateView();
        }

        /// <summary>
        /// Raises the before ok click event.
        /// </summary>
        /// <returns>The before ok click.</returns>
		public override bool OnBeforeOKClick()
		{
			// Serialising before the base call puts the edited settings into the connection's
			// properties that the base class then saves.
			this.ConnectionModel.Connection.AddOn.Properties = this.ConfigurationModel.ToXml();
			return base.OnBeforeOKClick();
        }

        #region OnValueChanged

		private void OnSessionPathChanged(string keyPath, NSObject sender, NSDictionary change)
		{
			this.PopulateView();

			// Leaving Shared mode clears the directory, so SessionsRootFolder and IsSharedSession
			// fall back to local behaviour.
			if (this.ConfigurationModel.SecureCRTConfiguration.ConnectMode != SecureCRTConnectMode.Shared)
			{
                this.ConfigurationModel.SharedSessionsDirectory = string.Empty;
			}
        }
        void OnCredentialSourceModeValueChanged(string keyPath, NSObject sender, NSDictionary change)
        {
            // Only the ConnectionSetting source enables the password field. Any other source also
            // blanks the user name and password kept in the configuration.
            this.IsDefaultCredential = (this.ConnectionModel.CredentialSourceModeValue.Value == CredentialSourceMode.ConnectionSetting);
            if (!this.IsDefaultCredential)
            {
                this.ConfigurationModel.UserName = string.Empty;
                this.ConfigurationModel.Password = string.Empty;
            }
        }
        #endregion

        #region Private Methods

        private List<string> GetSessionList(string path)
        {
            // Returns null, not an empty list, for an empty path or a missing Sessions folder;
            // SelectSessionName treats both as no choice.
            if (string.IsNullOrEmpty(path))
                return null;

            // Variables in the root are expanded before the Sessions subfolder is added, and the
            // search then walks every subfolder.
            path = System.IO.Path.Combine(VariableManager.ExpandVariables(path), "Sessions");

            if (!System.IO.Directory.Exists(path))
                return null;

            var list = new List<string>();

            var filePaths = System.IO.Directory.GetFiles(path, "*", System.IO.SearchOption.AllDirectories);


            foreach (var filePath in filePaths)
            {
                if (string.IsNullOrEmpty(filePath))
                    continue;

                if (filePath.EndsWith(".ini", StringComparison.OrdinalIgnoreCase) == false)
                    continue;

                // Files whose names start with "__" and the Default.ini file are not offered as
                // sessions.
                if (System.IO.Path.GetFileName(filePath).StartsWith("__", StringComparison.OrdinalIgnoreCase))
                    continue;

                if (string.Equals(System.IO.Path.GetFileName(filePath), "Default.ini", StringComparison.OrdinalIgnoreCase))
                    continue;

                // The name is the path relative to the Sessions folder with the 4-character ".ini"
                // removed. For example, path "/s/Sessions" and file "/s/Sessions/lab/host.ini"
                // give "lab/host".
                var fileName = filePath.Substring(path.Length + 1);
                fileName = fileName.Remove(fileName.Length - 4);

                if (string.IsNullOrEmpty(fileName))
                    continue;

                list.Add(fileName);
            }

            return list;
        }

        private string SelectSessionName(string path)
        {
            // A one-column table named "Name" feeds the list sheet through the column binding
            // below.
            var og = new DataTable();
            og.Columns.Add(new DataColumn("Name"));

            var filenameList = this.GetSessionList(path);
            if (filenameList == null)
                return null;
            
            foreach (var filename in filenameList)
            {
                if (string.IsNullOrEmpty(filename))
                    continue;

                og.Rows.Add(new object[] { filename });
            }

            // If no file qualifies, the method returns null without showing an empty sheet.
            if (og.Rows.Count == 0)
                return null;

            ColumnBinding[] columnBindings = new ColumnBinding[]
            {
                new ColumnBinding() { Name = "colName", HeaderText = UIResources.gbChooseSessionName, DataPropertyName = "Name", Width = 250 },
            };

            var selectFromListViewController = new SelectFromListViewController(og, columnBindings, false);
            // The sheet runs to completion before its result is read. Any result other than OK, or
            // OK with no row selected, gives null.
            var result = DialogHelper.RunSheetForController(selectFromListViewController);
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                var row = selectFromListViewController.ListModel.CurrentRow;
                if (row == null)
                    return null;

                return (string)row["Name"];
            }

            return null;
		}

        #endregion

        #region View

		private void PopulateView()
		{
			var mode = this.ConfigurationModel.SecureCRTConfiguration.ConnectMode;
			switch (mode)
			{
				// Local and Shared share the first tab and Pipe uses the second. Any other mode
				// leaves the current tab selected.
				case SecureCRTConnectMode.Local:
				case SecureCRTConnectMode.Shared:
                    tabView.SelectAt(0);
					break;

				case SecureCRTConnectMode.Pipe:
                    tabView.SelectAt(1);
					break;
			}
        }

        #endregion
		#endregion
	}
}
