/*
 * Edits a custom PowerShell VPN whose connect and disconnect steps each come either from a linked
 * PowerShell entry or session tool, or from a script stored in the VPN settings. The exported
 * properties read and write ConnectionModel.VPN directly through key-value binding, so no separate
 * save step copies values. AwakeFromNib wires the password view, starts observing both mode values
 * to keep the two script-mode flags current, and installs the advanced tab. The list of link
 * targets is built once, with an empty-GUID placeholder first. On OK, the source each step does
 * not use is cleared, and then the linked entries are checked.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// VPN editor whose connect and disconnect steps each either link to an existing PowerShell
    /// entry or run an embedded script.
    /// </summary>
    [EditorForTypeDescriptor(typeof(CustomPowerShellVPNTypeDescriptor))]
    [Register("CustomPowerShellVPNSettingsViewController")]
    public class CustomPowerShellVPNSettingsViewController : VPNSettingsViewController
    {
        /// <summary>
        /// Bound flag that is true when the connect step runs the embedded script;
        /// changePowerShellMode sets it from the stored mode, and OnBeforeOKClick reads it to
        /// decide what to clear and what to validate.
        /// </summary>
        [Export("isPowerShellConnectModeSelected")]
        public bool IsPowerShellConnectModeSelected
        {
            get => this.isPowerShellConnectModeSelected;
            set
            {
                this.WillChangeValue("isPowerShellConnectModeSelected");
                this.isPowerShellConnectModeSelected = value;
                this.DidChangeValue("isPowerShellConnectModeSelected");
            }
        }

        /// <summary>
        /// Disconnect counterpart of IsPowerShellConnectModeSelected, set by the same callback.
        /// </summary>
        [Export("isPowerShellDisconnectModeSelected")]
        public bool IsPowerShellDisconnectModeSelected
        {
            get => this.isPowerShellDisconnectModeSelected;
            set
            {
                this.WillChangeValue("isPowerShellDisconnectModeSelected");
                this.isPowerShellDisconnectModeSelected = value;
                this.DidChangeValue("isPowerShellDisconnectModeSelected");
            }
        }


        /// <summary>
        /// Built lazily on first access; the selection getters below read the field directly and
        /// rely on this having run first through binding.
        /// </summary>
        [Export("powerShellScripts")]
        public NSArray PowerShellScripts
        {
            get
            {
                if (this.powerShellScripts == null)
                {
                    // The list is built only while the field is null and nothing else assigns it,
                    // so entries added to the engine later are not shown by this controller.
                    this.powerShellScripts = loadPowerShellScriptsConnect();
                }

                return this.powerShellScripts;
            }
        }

        /// <summary>
        /// Only the linked entry's ID string is stored, in
        /// ConnectionModel.VPN.CustomPowerShellVPNConnectLinkID, so every read searches the list
        /// again for the matching model.
        /// </summary>
        [Export("selectedDefaultPowerShellScriptConnect")]
        public ConnectionModel SelectedDefaultPowerShellScriptConnect
        {
            get
            {
                // With no linked ID stored, the first list item, the empty placeholder, is
                // selected, which stores its empty GUID as the ID.
                if (string.IsNullOrEmpty(ConnectionModel.VPN.CustomPowerShellVPNConnectLinkID) && powerShellScripts.Count > 0)
                {
                    // Reading the selection can write to the model: the placeholder's ID is
                    // stored, so the link ID is no longer empty on later reads.
                    SelectedDefaultPowerShellScriptConnect = powerShellScripts.GetItem<ConnectionModel>(0);
                }

                // Linear search that returns the first item whose ID string equals the stored one.
                for (nuint i = 0; i < powerShellScripts.Count; i++)
                {
                    // Matches by the string form of the entry ID; an ID no longer in the list
                    // yields null.
                    if (powerShellScripts.GetItem<ConnectionModel>(i).Connection.ID.ToString() == ConnectionModel.VPN.CustomPowerShellVPNConnectLinkID)
                    {
                        return powerShellScripts.GetItem<ConnectionModel>(i);
                    }
                }

                return null;
            }
            set
            {
                this.WillChangeValue("selectedDefaultPowerShellScriptConnect");
                if (value == null)
                {
                    // A null selection is stored as an empty string, never as null.
                    ConnectionModel.VPN.CustomPowerShellVPNConnectLinkID = string.Empty;
                }
                else
                {
                    ConnectionModel.VPN.CustomPowerShellVPNConnectLinkID = value.Connection.ID.ToString();
                }
                this.DidChangeValue("selectedDefaultPowerShellScriptConnect");
            }
        }

        /// <summary>
        /// Disconnect counterpart of SelectedDefaultPowerShellScriptConnect, with the same
        /// placeholder default, ID-string matching and empty-string storage for null, working on
        /// CustomPowerShellVPNDisconnectLinkID.
        /// </summary>
        [Export("selectedDefaultPowerShellScriptDisconnect")]
        public ConnectionModel SelectedDefaultPowerShellScriptDisconnect
        {
            get
            {
                if (string.IsNullOrEmpty(ConnectionModel.VPN.CustomPowerShellVPNDisconnectLinkID) && powerShellScripts.Count > 0)
                {
                    SelectedDefaultPowerShellScriptDisconnect = powerShellScripts.GetItem<ConnectionModel>(0);
                }

                for (nuint i = 0; i < powerShellScripts.Count; i++)
                {
                    if (powerShellScripts.GetItem<ConnectionModel>(i).Connection.ID.ToString() == ConnectionModel.VPN.CustomPowerShellVPNDisconnectLinkID)
                    {
                        return powerShellScripts.GetItem<ConnectionModel>(i);
                    }
                }

                return null;
            }
            set
            {
                this.WillChangeValue("selectedDefaultPowerShellScriptDisconnect");
                if (value == null)
                {
                    ConnectionModel.VPN.CustomPowerShellVPNDisconnectLinkID = string.Empty;
                }
                else
                {
                    ConnectionModel.VPN.CustomPowerShellVPNDisconnectLinkID = value.Connection.ID.ToString();
                }
                this.DidChangeValue("selectedDefaultPowerShellScriptDisconnect");
            }
        }

        /// <summary>
        /// Tab 0 holds the settings from the nib; tab 1 is replaced with the advanced view in
        /// CreateAdvancedVPNView.
        /// </summary>
        public override NSView AdvancedView => this.tvVPN.Items[1].View;

        public override NSView SettingsView => this.tvVPN.Items[0].View;

        /// <summary>
        /// The cast assumes the view loaded from the nib is a CustomPowerShellVPNSettingsView; any
        /// other view type makes it throw.
        /// </summary>
        public new CustomPowerShellVPNSettingsView View => (CustomPowerShellVPNSettingsView)base.View;

        private AdvancedVPNSettingsViewController advancedVPNSettingsViewController;
        /// <summary>
        /// Created by loadPowerShellScriptsConnect, so it stays null until PowerShellScripts has
        /// been read; OnBeforeOKClick wraps it to reset a link.
        /// </summary>
        private Connection emptyConnection;
        private bool isPowerShellConnectModeSelected;
        private bool isPowerShellDisconnectModeSelected;
        private NSArray powerShellScripts;

        [Export("initWithCoder:")]
        public CustomPowerShellVPNSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The layout comes from the CustomPowerShellVPNSettingsView nib in the main bundle;
        /// outlets are connected, and AwakeFromNib runs, as part of that load.
        /// </summary>
        public CustomPowerShellVPNSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor, 
            nibName: "CustomPowerShellVPNSettingsView", bundle: NSBundle.MainBundle)
        {
        }
        
        /// <summary>
        /// Cancelling the browse returns null and leaves the current link unchanged.
        /// </summary>
        [Action("BrowseConnectPowerShellScript:")]
        void butBrowseConnectPowerShellScript_click(NSObject sender)
        {
            var connection = ActionManager.BrowsePowerShellScripts(Engine);
            if (connection == null)
                return;

            // The setter keeps only the ID, so the popup shows the choice only if an item with
            // that ID is in the cached list; otherwise the getter returns null.
            this.SelectedDefaultPowerShellScriptConnect = new ConnectionModel(Engine, connection);
        }

        [Action("BrowseDisconnectPowerShellScript:")]
        void butBrowseDisconnectPowerShellScript_click(NSObject sender)
        {
            var connection = ActionManager.BrowsePowerShellScripts(Engine);
            if (connection == null)
                return;

            this.SelectedDefaultPowerShellScriptDisconnect = new ConnectionModel(Engine, connection);
        }

        /// <summary>
        /// A null result, when no host is picked, keeps the current VPN name.
        /// </summary>
        [Action("BrowseHosts:")]
        void butBrowseHosts_click(NSObject sender)
        {
            var host = UIService.SelectHost(null);
            if (host != null)
            {
                ConnectionModel.VPN.Name = host;
            }
        }

        [Outlet]
        RDMPasswordView pvPassword { get; set; }
        [Outlet]
        NSTabView tvVPN { get; set; }

        /// <summary>
        /// Opens the script editor as a sheet on the embedded connect script, with the compile
        /// button hidden; only an OK result writes the text back, so cancelling discards the edits.
        /// </summary>
        [Action("EditConnectPowerShellScript:")]
        void butEditConnectPowerShellScript_click(NSObject sender)
        {
            var powerShellCtrl = new ScriptEditorViewController(Engine, UIResources.lblPowerShellScript, ImageResources.GetSvgLargeImage("PowerShell"));
            powerShellCtrl.Script = ConnectionModel.VPN.EmbeddedConnectScript;
            powerShellCtrl.HideCompileBtn = true;
            if (DialogHelper.RunSheetForController(powerShellCtrl) == System.Windows.Forms.DialogResult.OK)
            {
                ConnectionModel.VPN.EmbeddedConnectScript = powerShellCtrl.Script;
            }
        }

        /// <summary>
        /// Same editor flow as the connect script, applied to the embedded disconnect script.
        /// </summary>
        [Action("EditDisconnectPowerShellScript:")]
        void butEditDisconnectPowerShellScript_click(NSObject sender)
        {
            var powerShellCtrl = new ScriptEditorViewController(Engine, UIResources.lblPowerShellScript, ImageResources.GetSvgLargeImage("PowerShell"));
            powerShellCtrl.Script = ConnectionModel.VPN.EmbeddedDisconnectScript;
            powerShellCtrl.HideCompileBtn = true;
            if (DialogHelper.RunSheetForController(powerShellCtrl) == System.Windows.Forms.DialogResult.OK)
            {
                ConnectionModel.VPN.EmbeddedDisconnectScript = powerShellCtrl.Script;
            }
        }

        /// <summary>
        /// Disposes the nib outlets and clears their references, so later access finds null.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (tvVPN != null)
            {
                tvVPN.Dispose();
                tvVPN = null;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();           
            this.pvPassword.ShowOptionButton = true;
            this.pvPassword.ShowToggleButton = true;
            // The password text is bound through the vpnConfiguration key path on this controller,
            // and the view's security follows the connection model's security value.
            this.pvPassword.TextField.Bind("value", this, "vpnConfiguration.password", null);
            this.pvPassword.Bind("security", this.ConnectionModel, "security", null);

            // Initial makes the callback run at once, so the mode flags are correct before the
            // user changes anything.
            ObservingHandler.StartObserving(this, "self.vpnConfiguration.customPowerShellVPNConnectModeValue", NSKeyValueObservingOptions.Initial, changePowerShellMode);
            // Both observers share one callback that recomputes both flags, so a change to either
            // mode refreshes both.
            ObservingHandler.StartObserving(this, "self.vpnConfiguration.customPowerShellVPNDisconnectModeValue", NSKeyValueObservingOptions.Initial, changePowerShellMode);

            this.CreateAdvancedVPNView();
        }

        private void changePowerShellMode()
        {
            // Only the SCRIPT mode counts as script mode; any other mode value is treated as link
            // mode.
            this.IsPowerShellConnectModeSelected = ConnectionModel.Connection.VPN.CustomPowerShellVPNConnectMode == CustomPowerShellVPNMode.SCRIPT;
            this.IsPowerShellDisconnectModeSelected = ConnectionModel.Connection.VPN.CustomPowerShellVPNDisconnectMode == CustomPowerShellVPNMode.SCRIPT;
        }

        private void CreateAdvancedVPNView()
        {
            // The advanced editor is bound to vpnEnabled and connectionModel, so it edits the same
            // connection as this controller.
            advancedVPNSettingsViewController = new AdvancedVPNSettingsViewController(Engine, this.ConnectionTypeDescriptor);
            advancedVPNSettingsViewController.Bind("vpnEnabled", this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
            advancedVPNSettingsViewController.Bind("connectionModel", this, "connectionModel", ObjectHelper.NSDictionaryEmpty);
            // Must run after the outlets are connected, which is why it is called from
            // AwakeFromNib.
            this.tvVPN.Item(1).View = advancedVPNSettingsViewController.View;
        }

        private NSArray loadPowerShellScriptsConnect()
        {
            List<Connection> items = new List<Connection>();
            // Placeholder with an empty GUID kept first in the list so "no linked entry" can be
            // chosen; OnBeforeOKClick reuses it.
            emptyConnection = new Connection() { ID = Guid.Empty };
            items.Add(emptyConnection);
            // The placeholder is added before the real entries, so index 0, used by the selection
            // getters as the default, is always the placeholder.
            items.AddRange(this.LoadPowerShellScriptsConnect());

            NSMutableArray nsItems = new NSMutableArray();
            foreach (var item in items)
            {
                // Each connection is wrapped in a ConnectionModel so the bound list can show and
                // select it.
                nsItems.Add(new ConnectionModel(Engine, item));
            }
            return nsItems;
        }

        private List<Connection> LoadPowerShellScriptsConnect()
        {
            List<Connection> list = new List<Connection>();
            
            // PowerShell entries come first in engine order, followed by the matching session
            // tools.
            list.AddRange(Engine.Connections
                .Where(c => c.ConnectionType == ConnectionType.PowerShell)
                .ToArray());
            
            // Session tools of either PowerShell kind are offered alongside PowerShell entries.
            list.AddRange(Engine.SessionTools
                .Where(c => c.Tools.ConnectionType == SessionToolConnectionType.PowerShellWithCredentials || c.Tools.ConnectionType == SessionToolConnectionType.PowerShellWithoutCredentials)
                .ToArray());
            return list;
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // A step not in script mode drops its embedded script, so only one source per step is
            // saved.
            if (!this.IsPowerShellConnectModeSelected)
            {
                // Clearing happens before the link checks, so an unused script is never saved even
                // if validation later fails and the dialog stays open.
                ConnectionModel.Connection.VPN.EmbeddedConnectScript = string.Empty;
            }
            if (!this.IsPowerShellDisconnectModeSelected)
            {
                ConnectionModel.Connection.VPN.EmbeddedDisconnectScript = string.Empty;
            }

            // In script mode the link is reset to the empty placeholder, so a stale linked entry
            // is not kept.
            if (this.IsPowerShellConnectModeSelected)
            {
                // The new ConnectionModel wraps the same placeholder connection, so the stored ID
                // matches only the placeholder item in the list.
                SelectedDefaultPowerShellScriptConnect = new ConnectionModel(Engine, emptyConnection);
            }
            if (this.IsPowerShellDisconnectModeSelected)
            {
                SelectedDefaultPowerShellScriptDisconnect = new ConnectionModel(Engine, emptyConnection);
            }

            // Runs last, after the clean-up above, so validation sees the final state.
            if (!CanSaveConnectionFromControls())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Empty because the bound properties already write straight into ConnectionModel.VPN.
        /// </summary>
        public override void SaveConnectionFromControls(Connection connection)
        {            
        }

        /// <summary>
        /// There is nothing to reset here; the VPN values already in the model are left as they
        /// are.
        /// </summary>
        public override void SetToDefault()
        {
        }

        private bool CanSaveConnectionFromControls()
        {
            // In link mode an empty name means the placeholder is selected, so the linked entry is
            // required.
            if ((this.SelectedDefaultPowerShellScriptConnect?.Name ?? string.Empty) == string.Empty &&
                IsPowerShellConnectModeSelected == false)
            {
                // The checks stop at the first failure and show the same message either way, so
                // connect is checked before disconnect.
                UIManager.ShowErrorMessage(
                    Daldevel.RemoteDesktopManager.Properties.MsgResources
                        .TheLinkedEntryCantBeEmpty);
                return false;
            }

            // The disconnect link is checked only after the connect check has passed.
            if ((this.SelectedDefaultPowerShellScriptDisconnect?.Name ?? string.Empty) == string.Empty && IsPowerShellDisconnectModeSelected == false)
            {
                UIManager.ShowErrorMessage(
                    Daldevel.RemoteDesktopManager.Properties.MsgResources
                        .TheLinkedEntryCantBeEmpty);
                return false;
            }

            return true;
        }
    }
}
