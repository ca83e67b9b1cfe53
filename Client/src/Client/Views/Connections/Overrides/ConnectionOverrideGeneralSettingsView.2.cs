/*
 * Edits the general part of a connection override: display mode and monitor, jump-host settings,
 * and credentials through a nested CredentialOverrideSettingsView placed in the builder's
 * credential box. Display values come from two combo boxes whose models carry the enum value in a
 * hidden column; jump settings live in private properties that, after loading, only the jump
 * window changes. LoadConnectionInControls fills these, SaveConnectionFromControls writes each
 * group back only when its override checkbox is on, and SetControlStates refreshes sensitivity,
 * visibility and the jump button label after changes. SSH key generator connections get no display
 * or jump controls.
 */
using System;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Tools;
using Daldevel.RemoteDesktopManager.Tools.Design;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Connections.Overrides
{
    #nullable enable

    public sealed partial class ConnectionOverrideGeneralSettingsView : BaseConnectionOverrideView
    {
        /// <summary>
        /// Created in the constructor inside this view's "boxCredentialView" container; credential
        /// loading, saving and visibility go through it.
        /// </summary>
        private CredentialOverrideSettingsView credentialView;

        private string? pamCredentialName;
        private string? pamCredentialID;
        private string? pamCredentialVaultID;

        #region Controls

        private const int COMBOBOX_COLUMN_TEXT = 0;
        /// <summary>
        /// The combo models hold the localized text in column 0 and the enum value here;
        /// DisplayMode reads this column.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1; //Contains the actual value (ie EnumSomething.Value). Not shown to user

    #pragma warning disable CS0169
    #pragma warning disable CS0649


        [Builder.Object] private readonly Label lblDisplay = null!;
        [Builder.Object] private readonly Label lblJump = null!;

        [Builder.Object] private readonly Button btnJump = null!;
        [Builder.Object] private readonly CheckButton chkOverrideDisplay = null!;
        [Builder.Object] private readonly CheckButton chkOverrideJump = null!;

        [Builder.Object] private readonly ComboBox cbDisplayMode = null!;
        [Builder.Object] private readonly ComboBox cbDisplayMonitor = null!;

        #endregion

        #region Size Groups

        [Builder.Object] private readonly SizeGroup sgDisplay = null!;

        [Builder.Object] private readonly SizeGroup sgJump = null!;

    #pragma warning restore CS0169
    #pragma warning restore CS0649

        #endregion

        #region Initialization

        public ConnectionOverrideGeneralSettingsView(Connection connection, BaseConnectionOverride? connectionOverride, ConnectionOverrideMode overrideMode)
            : base(connection, connectionOverride, overrideMode)
        {
            this.credentialView = new CredentialOverrideSettingsView(connection, connectionOverride, overrideMode, this.Builder.GetRawOwnedObject("boxCredentialView"));

            this.SetControlStates();
        }

        #endregion

        #region PublicPrivateProperties

        /// <summary>
        /// Shows or hides every widget in the display size group together with its override
        /// checkbox; SetControlStates makes the group sensitive only when both this flag and the
        /// checkbox are on.
        /// </summary>
        public bool ShowDisplay
        {
            get => this.showDisplay;

            set
            {
                this.showDisplay = value;
                this.sgDisplay.Widgets.ForEach(delegate(Widget widget) {widget.Visible = value; });
                this.chkOverrideDisplay.Visible = this.ShowDisplay;
            }
        }

        public bool ShowJump
        {
            get => this.showJump;

            set
            {
                this.showJump = value;
                this.sgJump.Widgets.ForEach(delegate(Widget widget) { widget.Visible = value; });
                this.chkOverrideJump.Visible = this.ShowJump;
            }
        }

        /// <summary>
        /// Hides or shows the whole nested credential view.
        /// </summary>
        public bool ShowCredential
        {
            get => this.showCredential;

            set
            {
                this.showCredential = value;
                this.credentialView.Visible = value;
            }
        }

        public bool ShowExistingCredentials
        {
            get => this.credentialView.ShowExistingCredentials;

            set
            {
                this.credentialView.ShowExistingCredentials = value;
            }
        }

        /// <summary>
        /// Reads the enum from the hidden value column of the selected row; with no row selected it
        /// falls back to MultiMonitor.
        /// </summary>
        private ConnectionDisplayMode DisplayMode
        {
            get
            {
                if (this.cbDisplayMode.GetActiveIter(out var iter))
                {
                    return (ConnectionDisplayMode)this.cbDisplayMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return ConnectionDisplayMode.MultiMonitor;
            }
        }

        #pragma warning disable IDE0052
        private bool showDisplay = true;
        private bool showJump = true;
        private bool showCredential = true;
        #pragma warning restore

        /// <summary>
        /// Jump settings are kept here between loading and saving, since no control shows them
        /// except the jump button's label.
        /// </summary>
        private bool FilterIsJumpHost { get; set; }
        private JumpType JumpType { get; set; }

        private string JumpConnectionID { get; set; }

        private string PrivateVaultSearchString { get; set; }

        #endregion

        #region Loading

        /// <summary>
        /// Copies the override into the controls and jump properties, then loads credentials
        /// through a CredentialOverrideData that the override fills and the nested view displays.
        /// Always returns true.
        /// </summary>
        public override bool LoadConnectionInControls(BaseConnectionOverride connectionOverride)
        {

            this.chkOverrideDisplay.Active = connectionOverride.OverrideDisplay;

            // SSH key generator connections have no display options and SetControlStates hides
            // those combos for them, so they are not filled.
            if (Connection.ConnectionType != ConnectionType.SshKeyGenerator)
            {
                this.FillDisplayMode();
                this.FillDisplayMonitor();
            }


            this.chkOverrideJump.Active = connectionOverride.OverrideJump;
            this.JumpType = connectionOverride.Jump.JumpType;
            // Held as a string for the jump window and FindConnection; SaveConnectionFromControls
            // turns it back into a Guid.
            this.JumpConnectionID = connectionOverride.Jump.ConnectionID.ToString();
            this.FilterIsJumpHost = connectionOverride.Jump.FilterIsJumpHost;
            this.PrivateVaultSearchString = connectionOverride.Jump.PrivateVaultSearchString;

            // Credential
            var overrideData = new CredentialOverrideData();
            connectionOverride.LoadCredentialInControls(overrideData);
            this.credentialView.LoadConnectionInControls(overrideData);

            return true;
        }

        /// <summary>
        /// Selection predicate for filling the display mode combo; it compares with the view's own
        /// ConnectionOverride, not the override passed to LoadConnectionInControls.
        /// </summary>
        private bool IsOverrideDisplayMode(ConnectionDisplayMode value)
        {
            return value == this.ConnectionOverride.Display;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns false and writes nothing for SSH key generator connections or a null override;
        /// otherwise returns true. When a group's checkbox is off only its override flag is
        /// written, so the display and jump values already in the override are left unchanged.
        /// </summary>
        public override bool SaveConnectionFromControls(BaseConnectionOverride? newConnectionOverride)
        {
            if (this.Connection.ConnectionType == ConnectionType.SshKeyGenerator || newConnectionOverride is null)
            {
                return false;
            }

            // Display values are written only when overridden.
            newConnectionOverride.OverrideDisplay = this.chkOverrideDisplay.Active;
            if (this.chkOverrideDisplay.Active)
            {
                newConnectionOverride.Display = this.DisplayMode;
                newConnectionOverride.DisplayMonitor = this.cbDisplayMonitor.GetSelectedValue<DisplayMonitor>();
            }

            newConnectionOverride.OverrideJump = this.chkOverrideJump.Active;
            if (newConnectionOverride.OverrideJump)
            {
                newConnectionOverride.Jump.ConnectionID = this.JumpConnectionID.ToGuid();
                newConnectionOverride.Jump.FilterIsJumpHost = this.FilterIsJumpHost;
                newConnectionOverride.Jump.PrivateVaultSearchString = this.PrivateVaultSearchString;
                newConnectionOverride.Jump.JumpType = this.JumpType;
            }

            // Credential
            if (this.credentialView.OverrideCredential)
            {
                // Runs only when the credential checkbox is on: the nested view writes its flag
                // and details into the override, then the override takes the credential data held
                // by the nested view. When it is off, no credential field of the override is
                // written here.
                this.credentialView.SaveConnectionFromControls(newConnectionOverride);
                newConnectionOverride.SaveCredentialFromControls(this.credentialView.CredentialOverrideData);
            }

            return true;
        }
        #endregion

        #region Display

        /// <summary>
        /// Clearing first keeps repeated loads from appending duplicate rows; the as-cast skips
        /// clearing when the model is not a ListStore.
        /// </summary>
        private void FillDisplayMode()
        {
            (this.cbDisplayMode.Model as ListStore)?.Clear();
            // The current override value is the one selected.
            this.cbDisplayMode.PopulateLocalized<ConnectionDisplayMode>(this.IsOverrideDisplayMode);
        }

        private void FillDisplayMonitor()
        {
            (this.cbDisplayMonitor.Model as ListStore)?.Clear();
            // Rows are rebuilt with the override's current monitor selected.
            this.cbDisplayMonitor.PopulateLocalized(value => value == this.ConnectionOverride.DisplayMonitor, [DisplayMonitor.Full]);
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// Opens the jump window on the current settings; only on OK are all four properties
        /// replaced. With no linked connection chosen, JumpConnectionID becomes null.
        /// </summary>
        private void OnConfigureJump(object? sender, EventArgs args)
        {
            using var window = new RDMJumpWindow(this.Connection.ID, this.JumpType, this.JumpConnectionID, this.FilterIsJumpHost, this.PrivateVaultSearchString);
            if ((ResponseType)window.Run() != ResponseType.Ok)
            {
                return;
            }

            this.JumpType = window.JumpType;
            this.JumpConnectionID = window.LinkedConnection?.ID.ToString();
            this.FilterIsJumpHost = window.FilterIsJumpHost;
            this.PrivateVaultSearchString = window.PrivateVaultSearchString;

            this.SetControlStates();
        }

        private void OnDisplayModeChanged(object sender, EventArgs args)
        {
            // Announces the new mode under the name "DisplayMode", then refreshes so the monitor
            // combo's sensitivity follows the choice.
            OptionChangeManager.SignalChanges(this, nameof(DisplayMode), this.DisplayMode);
            this.SetControlStates();
        }

        private void SetControlStates(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        #endregion

        #region Methods

        private void SetControlStates()
        {
            // The monitor combo is disabled whenever SpanMonitors is the selected mode.
            this.cbDisplayMonitor.Sensitive = this.DisplayMode != ConnectionDisplayMode.SpanMonitors;

            if (this.Connection.ConnectionType == ConnectionType.SshKeyGenerator)
            {
                this.cbDisplayMode.Visible = this.cbDisplayMonitor.Visible = this.lblDisplay.Visible = false;
                this.btnJump.Visible = this.lblJump.Visible = false;
            }
            else
            {
                switch (this.JumpType)
                {
                    case JumpType.Off:
                        this.btnJump.Label = UIResources.lblOff;
                        break;

                    case JumpType.Inherited:
                        this.btnJump.Label = UIResources.lblInherited;
                        break;

                    default:
                        // For any other jump type the label is the linked connection's expanded
                        // name, or the generic session text when the ID matches no connection.
                        var connection = EngineCurrencyManager.CurrentUIEngine.FindConnection(this.JumpConnectionID);
                        this.btnJump.Label = connection?.GetNameExpanded() ?? UIResources.lblSession;
                        break;
                }

                // Each group's widgets are sensitive only when the group is shown and its override
                // checkbox is checked.
                this.sgDisplay.Widgets.ForEach(widget => widget.Sensitive = this.ShowDisplay && this.chkOverrideDisplay.Active);
                this.chkOverrideDisplay.Visible = this.ShowDisplay;

                this.sgJump.Widgets.ForEach(widget => widget.Sensitive = this.ShowJump && this.chkOverrideJump.Active);
                this.chkOverrideJump.Visible = this.ShowJump;
            }
        }

        #endregion
    }
}
