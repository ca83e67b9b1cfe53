/*
 * Edits the general part of a connection override: display mode and monitor, jump-host routing,
 * and credentials, which are handed to an embedded CredentialOverrideSettingsView. Jump settings
 * are held in private properties as a working copy that is filled on load, replaced by the jump
 * window and written on save. For Favorite connections the display and jump controls are hidden
 * and save returns false. The Show properties let a host hide whole sections, and SetControlStates
 * recomputes sensitivity, visibility and the jump button label after each change.
 */
using System;
using Client.Localization;
using Client.Templates.Business;
using Client.Utils;
using Client.Windows;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Attributes;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Connections.Overrides
{
    public sealed partial class ConnectionOverrideGeneralSettingsView : BaseConnectionOverrideView
    {
        /// <summary>
        /// Column indexes of the combo models: 0 holds display text and 1 holds the enum value that
        /// DisplayMode reads.
        /// </summary>
        private const int COMBOBOX_COLUMN_TEXT = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;
        
        [Builder.Object] private readonly Label lblDisplay = default;
        [Builder.Object] private readonly Label lblJump = default;
        [Builder.Object] private readonly Button btnJump = default;
        [Builder.Object] private readonly CheckButton chkOverrideDisplay = default;
        [Builder.Object] private readonly CheckButton chkOverrideJump = default;
        [Builder.Object] private readonly ComboBox cbDisplayMode = default;
        [Builder.Object] private readonly ComboBox cbDisplayMonitor = default;
        [Builder.Object] private readonly SizeGroup sgDisplay = default;
        [Builder.Object] private readonly SizeGroup sgJump = default;
        
        private CredentialOverrideSettingsView credentialView;
        private string pamCredentialName;
        private string pamCredentialID;
        private string pamCredentialVaultID;
        private bool showDisplay = true;
        private bool showJump = true;
        private bool showCredential = true;

        public ConnectionOverrideGeneralSettingsView(ConnectionEngine engine, Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode)
            : base(engine, connection, connectionOverride, overrideMode)
        {
            // Credential editing is given to a child view placed in the boxCredentialView
            // container. Its load and save are driven from this view's LoadConnectionInControls
            // and SaveConnectionFromControls.
            credentialView = new CredentialOverrideSettingsView(Engine, connection, connectionOverride, overrideMode, Builder.GetRawOwnedObject("boxCredentialView"));
            
            SetControlStates();
        }

        public bool ShowDisplay
        {
            get => showDisplay;
            set
            {
                // Showing or hiding covers every widget in the size group plus the override box.
                // SetControlStates also reads the flag when it sets sensitivity.
                showDisplay = value;
                sgDisplay.Widgets.ForEach(widget => widget.Visible = value);
                chkOverrideDisplay.Visible = ShowDisplay;
            }
        }

        public bool ShowJump
        {
            get => showJump;
            set
            {
                showJump = value;
                sgJump.Widgets.ForEach(widget => widget.Visible = value);
                chkOverrideJump.Visible = ShowJump;
            }
        }

        public bool ShowCredential
        {
            get => showCredential;
            set
            {
                showCredential = value;
                credentialView.Visible = value;
            }
        }

        public bool ShowExistingCredentials
        {
            get => credentialView.ShowExistingCredentials;
            set => credentialView.ShowExistingCredentials = value;
        }
        
        /// <summary>
        /// Reads the value column of the active row, or returns Default when no row is selected.
        /// </summary>
        private ConnectionDisplayMode DisplayMode
        {
            get
            {
                if (cbDisplayMode.GetActiveIter(out var iter))
                {
                    return (ConnectionDisplayMode)cbDisplayMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }
                else
                {
                    return ConnectionDisplayMode.Default;
                }
            }
        }
        
        /// <summary>
        /// These four hold a working copy of the jump settings. They are filled on load, replaced
        /// only by an accepted jump window, and written back only when the jump override is
        /// checked.
        /// </summary>
        private JumpType JumpType { get; set; }

        private string JumpConnectionID { get; set; }

        private bool FilterIsJumpHost { get; set; }

        private string PrivateVaultSearchString { get; set; }

        public override bool LoadConnectionInControls(BaseConnectionOverride connectionOverride)
        {
            chkOverrideDisplay.Active = connectionOverride.OverrideDisplay;
            // Favorites skip filling the combos, and SetControlStates hides these controls for
            // them.
            if (Connection.ConnectionType != ConnectionType.Favorite)
            {
                FillDisplayMode();
                FillDisplayMonitor();
            }

            chkOverrideJump.Active = connectionOverride.OverrideJump;
            JumpType = connectionOverride.Jump.JumpType;
            JumpConnectionID = connectionOverride.Jump.ConnectionID;
            FilterIsJumpHost = connectionOverride.Jump.FilterIsJumpHost;
            PrivateVaultSearchString = connectionOverride.Jump.PrivateVaultSearchString;

            // Credentials go through a CredentialOverrideData: the override fills it, and the
            // child view loads from it.
            var credentialOverrideData = new CredentialOverrideData();
            connectionOverride.LoadCredentialInControls(credentialOverrideData);
            credentialView.LoadConnectionInControls(credentialOverrideData);

            SetControlStates();
            
            return true;
        }

        public override bool SaveConnectionFromControls(BaseConnectionOverride newConnectionOverride)
        {
            // Returns false without writing anything for favorites or a null target.
            if (Connection.ConnectionType == ConnectionType.Favorite || newConnectionOverride is null)
            {
                return false;
            }

            newConnectionOverride.OverrideDisplay = chkOverrideDisplay.Active;
            // Display values are written only when the override is checked, so unchecking it
            // leaves the earlier Display and DisplayMonitor values on the target.
            if (chkOverrideDisplay.Active)
            {
                newConnectionOverride.Display = DisplayMode;
                newConnectionOverride.DisplayMonitor = cbDisplayMonitor.GetSelectedValue(DisplayMonitor.Default);
            }

            newConnectionOverride.OverrideJump = chkOverrideJump.Active;
            if (newConnectionOverride.OverrideJump)
            {
                newConnectionOverride.Jump.ConnectionID = JumpConnectionID;
                newConnectionOverride.Jump.FilterIsJumpHost = FilterIsJumpHost;
                newConnectionOverride.Jump.PrivateVaultSearchString = PrivateVaultSearchString;
                newConnectionOverride.Jump.JumpType = JumpType;
            }

            // Credentials are saved if either the child view or the target already has the
            // credential override on. This means switching off an existing credential override is
            // still written.
            if (credentialView.OverrideCredential || newConnectionOverride.OverrideCredential)
            {
                credentialView.SaveConnectionFromControls(newConnectionOverride);
                
                newConnectionOverride.SaveCredentialFromControls(credentialView.CredentialOverrideData);
            }
            
            return true;
        }

        private void FillDisplayMonitor()
        {
            // The list is cleared first so that repeated loads do not add duplicate rows; only a
            // ListStore model is cleared.
            if (cbDisplayMonitor.Model is ListStore list)
            {
                list.Clear();
            }

            // The predicate selects the row that matches the monitor stored in the override.
            cbDisplayMonitor.PopulateLocalized<DisplayMonitor>((value) => value == ConnectionOverride.DisplayMonitor, new DisplayMonitor[] { DisplayMonitor.Primary });
        }
        
        private void OnConfigureJump(object sender, EventArgs args)
        {
            // The window opens with the current working values. Cancel keeps them, and a null
            // LinkedConnection makes JumpConnectionID null.
            using var window = new RDMJumpWindow(Connection.ID, JumpType, JumpConnectionID, FilterIsJumpHost, PrivateVaultSearchString);
            if (window.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            JumpType = window.JumpType;
            JumpConnectionID = window.LinkedConnection?.ID.ToString();
            FilterIsJumpHost = window.FilterIsJumpHost;
            PrivateVaultSearchString = window.PrivateVaultSearchString;
            
            SetControlStates();
        }

        private void OnDisplayModeChanged(object sender, EventArgs args)
        {
            OptionChangeManager.SignalChanges(this, nameof(DisplayMode), DisplayMode);
            SetControlStates();
        }

        private void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }
        
        private void SetControlStates()
        {
            // The monitor choice is disabled in Windowed mode.
            cbDisplayMonitor.Sensitive = DisplayMode != ConnectionDisplayMode.Windowed;
            
            if (Connection.ConnectionType == ConnectionType.Favorite)
            {
                lblDisplay.Visible = cbDisplayMode.Visible = cbDisplayMonitor.Visible = false;
                lblJump.Visible = btnJump.Visible = false;
            }
            else
            {
                // The button label shows the jump state: None shows off, Inherit shows inherited,
                // and any other type shows the name of the linked connection, falling back to the
                // session label when the id is not found.
                switch (JumpType)
                {
                    case JumpType.None:
                        btnJump.Label = UIResources.lblOff;
                        break;
                    case JumpType.Inherit:
                        btnJump.Label = UIResources.lblInherited;
                        break;
                    default:
                        var id = JumpConnectionID;
                        var jump = EngineCurrencyManager.CurrentUIEngine.FindConnection(id);
                        btnJump.Label = jump?.GetNameExpanded(Engine) ?? UIResources.lblSession;
                        break;
                }

                // The widgets are editable only when their section is shown and its override box
                // is checked.
                sgDisplay.Widgets.ForEach(widget => widget.Sensitive = ShowDisplay && chkOverrideDisplay.Active);
                chkOverrideDisplay.Visible = ShowDisplay;
                sgJump.Widgets.ForEach(widget => widget.Sensitive = ShowJump && chkOverrideJump.Active);
                chkOverrideJump.Visible = ShowJump;
            }
        }

        private bool IsCurrentDisplayMode(ConnectionDisplayMode value) => value == ConnectionOverride.Display;
    }
}
