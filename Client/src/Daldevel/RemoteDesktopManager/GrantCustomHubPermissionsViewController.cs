/*
 * Presents a dialog of checkboxes for editing a HubEntryPermission and keeps the checkboxes and
 * the permission in step. Each checkbox is bound through Cocoa bindings to an exported bool
 * property. That property's setter raises key-value change notifications, so code and checkbox
 * always see the same value. When a checkbox is activated, its handler copies the property into
 * the permission, may force related permissions on, and then calls SetControlStates. That method
 * copies every permission flag back into the properties and disables checkboxes whose value
 * another checked box implies. LoadView builds the view and runs the first refresh, Release
 * detaches the handlers, and SetCustomEntryPermission hands the edited permission back.
 */
using System;
using AppKit;
using Foundation;
using FC = Daldevel.UIGrid;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The permission given to the constructor is the source of truth here; the bool fields and
    /// checkboxes are views of it that SetControlStates refreshes after every handled change.
    /// </summary>
    public class GrantCustomHubPermissionsViewController : BaseViewController
    {
        #region Member Variables

        /// <summary>
        /// Backing fields for the exported properties below; assign them only through their
        /// properties, since a direct assignment skips the change notifications and the bound
        /// checkbox would keep showing the old value.
        /// </summary>
        bool addEntries;
        bool approveCheckout;
        /// <summary>
        /// Checkbox cells are created in BuildUIGrid, so LoadView must have run before
        /// SetControlStates, SetAllChksDisabled or Release touch them.
        /// </summary>
        FC.UICheckBoxCell chkAddEntries;
        FC.UICheckBoxCell chkApproveCheckout;
        FC.UICheckBoxCell chkConnect;
        FC.UICheckBoxCell chkDeleteEntries;
        FC.UICheckBoxCell chkEditEntries;
        FC.UICheckBoxCell chkEditSessionRecordingConfiguration;
        FC.UICheckBoxCell chkEditVPNSSHGatewayConfiguration;
        FC.UICheckBoxCell chkForceCheckin;
        FC.UICheckBoxCell chkManageAttachments;
        FC.UICheckBoxCell chkManageDocumentation;
        FC.UICheckBoxCell chkViewEntries;
        FC.UICheckBoxCell chkViewEntryHistory;
        FC.UICheckBoxCell chkViewEntryLogs;
        FC.UICheckBoxCell chkViewPassword;
        FC.UICheckBoxCell chkViewPasswordHistory;
        FC.UICheckBoxCell chkViewRecordings;
        FC.UICheckBoxCell chkViewSensitive;
        FC.UICheckBoxCell chkViewSensitiveHistory;
        bool connect;
        bool deleteEntries;
        bool editEntries;
        bool editSessionRecordingConfiguration;
        bool editVPNConfiguration;
        bool forceCheckin;
        /// <summary>
        /// Built in LoadView before the grid, because BuildUIGrid embeds the grid under this
        /// header.
        /// </summary>
        HeaderView headerView;
        bool manageAttachments;
        bool manageDocumentation;
        /// <summary>
        /// Permission being edited: each handler writes into it and SetControlStates reads every
        /// flag back out of it.
        /// </summary>
        readonly HubEntryPermission permission;
        /// <summary>
        /// When true, LoadView hides Cancel, retitles OK as close and disables every checkbox after
        /// the first refresh.
        /// </summary>
        readonly bool readOnly;
        bool viewEntries;
        bool viewEntryHistory;
        bool viewEntryLogs;
        bool viewPassword;
        bool viewPasswordHistory;
        bool viewRecordings;
        bool viewSensitive;
        bool viewSensitiveHistory;

        #endregion

        #region Exposed Properties

        /// <summary>
        /// Exported under the key "addEntries" so the checkbox binding can reach it by key-value
        /// coding, and the setter brackets the assignment with WillChangeValue and DidChangeValue
        /// so the bound checkbox redraws when code sets it. Every property in this region follows
        /// this pattern; the Export key, the two notification keys and the key passed to Bind must
        /// all match.
        /// </summary>
        [Export("addEntries")]
        bool AddEntries
        {
            get
            {
                return addEntries;
            }
            set
            {
                this.WillChangeValue("addEntries");
                addEntries = value;
                this.DidChangeValue("addEntries");
            }
        }

        /// <summary>
        /// Bound to the checkbox labelled as temporary access approver; its value is stored in the
        /// permission's TemporaryAccessApprover flag.
        /// </summary>
        [Export("approveCheckout")]
        bool ApproveCheckout
        {
            get
            {
                return approveCheckout;
            }
            set
            {
                this.WillChangeValue("approveCheckout");
                approveCheckout = value;
                this.DidChangeValue("approveCheckout");
            }
        }

        /// <summary>
        /// Stored in the permission's ExecuteEntries flag.
        /// </summary>
        [Export("connect")]
        bool Connect
        {
            get
            {
                return connect;
            }
            set
            {
                this.WillChangeValue("connect");
                connect = value;
                this.DidChangeValue("connect");
            }
        }

        [Export("deleteEntries")]
        bool DeleteEntries
        {
            get
            {
                return deleteEntries;
            }
            set
            {
                this.WillChangeValue("deleteEntries");
                deleteEntries = value;
                this.DidChangeValue("deleteEntries");
            }
        }

        [Export("editEntries")]
        bool EditEntries
        {
            get
            {
                return editEntries;
            }
            set
            {
                this.WillChangeValue("editEntries");
                editEntries = value;
                this.DidChangeValue("editEntries");
            }
        }

        [Export("editSessionRecordingConfiguration")]
        bool EditSessionRecordingConfiguration
        {
            get
            {
                return editSessionRecordingConfiguration;
            }
            set
            {
                this.WillChangeValue("editSessionRecordingConfiguration");
                editSessionRecordingConfiguration = value;
                this.DidChangeValue("editSessionRecordingConfiguration");
            }
        }

        /// <summary>
        /// The key "editVPNConfiguration" is what chkEditVPNSSHGatewayConfiguration binds to, and
        /// the value maps to the permission's EditVPNSSHGatewayConfiguration; renaming the key
        /// means changing the Bind call as well.
        /// </summary>
        [Export("editVPNConfiguration")]
        bool EditVPNConfiguration
        {
            get
            {
                return editVPNConfiguration;
            }
            set
            {
                this.WillChangeValue("editVPNConfiguration");
                editVPNConfiguration = value;
                this.DidChangeValue("editVPNConfiguration");
            }
        }

        [Export("forceCheckin")]
        bool ForceCheckin
        {
            get
            {
                return forceCheckin;
            }
            set
            {
                this.WillChangeValue("forceCheckin");
                forceCheckin = value;
                this.DidChangeValue("forceCheckin");
            }
        }

        [Export("manageAttachments")]
        bool ManageAttachments
        {
            get
            {
                return manageAttachments;
            }
            set
            {
                this.WillChangeValue("manageAttachments");
                manageAttachments = value;
                this.DidChangeValue("manageAttachments");
            }
        }

        [Export("manageDocumentation")]
        bool ManageDocumentation
        {
            get
            {
                return manageDocumentation;
            }
            set
            {
                this.WillChangeValue("manageDocumentation");
                manageDocumentation = value;
                this.DidChangeValue("manageDocumentation");
            }
        }

        /// <summary>
        /// Never read from the permission: SetControlStates always sets it to true, and its
        /// checkbox has no Activated handler, so a toggle lasts only until the next refresh.
        /// </summary>
        [Export("viewEntries")]
        bool ViewEntries
        {
            get
            {
                return viewEntries;
            }
            set
            {
                this.WillChangeValue("viewEntries");
                viewEntries = value;
                this.DidChangeValue("viewEntries");
            }
        }

        [Export("viewEntryHistory")]
        bool ViewEntryHistory
        {
            get
            {
                return viewEntryHistory;
            }
            set
            {
                this.WillChangeValue("viewEntryHistory");
                viewEntryHistory = value;
                this.DidChangeValue("viewEntryHistory");
            }
        }

        [Export("viewEntryLogs")]
        bool ViewEntryLogs
        {
            get
            {
                return viewEntryLogs;
            }
            set
            {
                this.WillChangeValue("viewEntryLogs");
                viewEntryLogs = value;
                this.DidChangeValue("viewEntryLogs");
            }
        }

        [Export("viewPassword")]
        bool ViewPassword
        {
            get
            {
                return viewPassword;
            }
            set
            {
                this.WillChangeValue("viewPassword");
                viewPassword = value;
                this.DidChangeValue("viewPassword");
            }
        }

        [Export("viewPasswordHistory")]
        bool ViewPasswordHistory
        {
            get
            {
                return viewPasswordHistory;
            }
            set
            {
                this.WillChangeValue("viewPasswordHistory");
                viewPasswordHistory = value;
                this.DidChangeValue("viewPasswordHistory");
            }
        }

        [Export("viewRecordings")]
        bool ViewRecordings
        {
            get
            {
                return viewRecordings;
            }
            set
            {
                this.WillChangeValue("viewRecordings");
                viewRecordings = value;
                this.DidChangeValue("viewRecordings");
            }
        }

        [Export("viewSensitive")]
        bool ViewSensitive
        {
            get
            {
                return viewSensitive;
            }
            set
            {
                this.WillChangeValue("viewSensitive");
                viewSensitive = value;
                this.DidChangeValue("viewSensitive");
            }
        }

        [Export("viewSensitiveHistory")]
        bool ViewSensitiveHistory
        {
            get
            {
                return viewSensitiveHistory;
            }
            set
            {
                this.WillChangeValue("viewSensitiveHistory");
                viewSensitiveHistory = value;
                this.DidChangeValue("viewSensitiveHistory");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Only stores the arguments; no view exists yet, and nothing is read from the permission
        /// until LoadView calls SetControlStates.
        /// </summary>
        public GrantCustomHubPermissionsViewController(ConnectionEngine engine, HubEntryPermission entryPermission,
            bool readOnly = false) : base(engine)
        {
            this.readOnly = readOnly;
            this.permission = entryPermission;
        }

        #endregion

        #region Overrides Methods

        /// <summary>
        /// Builds the header and checkbox grid, sizes the view, titles the dialog buttons for
        /// read-only or editing mode, then loads the permission into the checkboxes.
        /// </summary>
        public override void LoadView()
        {
            base.LoadView();

            headerView = new HeaderView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = UIResources.gbApplyCustomPermissions,
                Image = ImageResources.ApplicationRDMLarge
            };
            headerView.EmbedUnder(this.View);

            var uiGrid = this.BuildUIGrid();

            var size = uiGrid.GetMinimumSize();
            // Preferred height is the grid's minimum height plus 75; a grid measuring 600 by 400
            // gives a preferred size of 600 by 475.
            View.PreferredSize = new CoreGraphics.CGSize(size.Width, size.Height + 75);
            if (readOnly)
            {
                // In read-only mode a single button remains, titled as close.
                this.DialogHost.CancelButton.Hidden = true;
                this.DialogHost.OKButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.lblClose;
            }
            else
            {
                this.DialogHost.OKButton.Title = UIResources.lblApply;
                this.DialogHost.CancelButton.Title = UIResources.lblClose;
            }
            // First refresh: copies the permission into the bound properties so the checkboxes
            // open showing its current flags with the implied ones already locked.
            this.SetControlStates();

            if (readOnly)
            {
                // Must follow SetControlStates, which sets Enabled on six checkboxes from the
                // permission; disabling first would let that refresh re-enable some of them.
                this.SetAllChksDisabled();
            }
        }

        /// <summary>
        /// Detaches the Activated handlers only when the base release succeeds; if base.Release
        /// returns false the handlers stay attached and false is passed through. chkViewEntries is
        /// absent from the list because no handler was ever attached to it.
        /// </summary>
        public override bool Release()
        {
            bool release = base.Release();

            if (release == false)
            {
                return false;
            }

            this.chkAddEntries.NativeButton.Activated -= ChkAddEntries_CheckedChanged;
            this.chkEditEntries.NativeButton.Activated -= ChkEditEntries_CheckedChanged;
            this.chkDeleteEntries.NativeButton.Activated -= ChkDeleteEntries_CheckedChanged;
            this.chkConnect.NativeButton.Activated -= ChkConnect_CheckedChanged;
            this.chkViewPassword.NativeButton.Activated -= ChkViewPassword_CheckedChanged;
            this.chkViewSensitive.NativeButton.Activated -= ChkViewSensitive_CheckedChanged;
            this.chkViewPasswordHistory.NativeButton.Activated -= ChkViewPasswordHistory_CheckedChanged;
            this.chkViewSensitiveHistory.NativeButton.Activated -= ChkViewSensitiveHistory_CheckedChanged;
            this.chkManageAttachments.NativeButton.Activated -= ChkManageAttachments_CheckedChanged;
            this.chkManageDocumentation.NativeButton.Activated -= ChkManageDocumentation_CheckedChanged;
            this.chkViewEntryLogs.NativeButton.Activated -= ChkViewEntryLogs_CheckedChanged;
            this.chkViewEntryHistory.NativeButton.Activated -= ChkViewEntryHistory_CheckedChanged;
            this.chkApproveCheckout.NativeButton.Activated -= ChkApproveCheckout_CheckedChanged;
            this.chkForceCheckin.NativeButton.Activated -= ChkForceCheckin_CheckedChanged;
            this.chkViewRecordings.NativeButton.Activated -= ChkViewRecordings_CheckedChanged;
            this.chkEditVPNSSHGatewayConfiguration.NativeButton.Activated -= ChkEditVPNSSHGatewayConfiguration_CheckedChanged;
            this.chkEditSessionRecordingConfiguration.NativeButton.Activated -= ChkSessionRecordingConfiguration_CheckedChanged;
            
            return true;
        }

        #endregion

        /// <summary>
        /// Returns the permission reference given to the constructor, carrying every flag the
        /// handlers wrote into it; the checkboxes themselves are not read here.
        /// </summary>
        public HubEntryPermission SetCustomEntryPermission()
        {
            return this.permission;
        }

        /// <summary>
        /// Creates nine rows of two checkboxes, binds each checkbox's "value" to the matching
        /// exported property and attaches the handler that writes the permission. The left column
        /// holds connect, view, add, edit, delete, password, sensitive, force check-in and VPN/SSH
        /// gateway; the right holds the history, logs, management, approver, recordings and session
        /// recording boxes.
        /// </summary>
        FC.UIGrid BuildUIGrid()
        {
            FC.UIGrid uiGrid = new FC.UIGrid(this.Class.Name);
            FC.UIBox box = uiGrid.CreateBox(false);

            chkConnect = new FC.UICheckBoxCell(UIResources.lblConnect, 300);
            // Binding "value" keeps the checkbox state and the connect property in step both ways;
            // the handler attached next reads that property, relying on the binding having pushed
            // the new state into it.
            chkConnect.NativeButton.Bind("value", this, "connect", null);
            chkConnect.NativeButton.Activated += ChkConnect_CheckedChanged;
            chkViewEntryHistory = new FC.UICheckBoxCell(UIResources.lblViewEntryHistory, 300);
            chkViewEntryHistory.NativeButton.Bind("value", this, "viewEntryHistory", null);
            chkViewEntryHistory.NativeButton.Activated += ChkViewEntryHistory_CheckedChanged;
            box.CreateCheckboxRow(chkConnect, chkViewEntryHistory);

            // Bound but given no Activated handler, so toggling it changes only ViewEntries and
            // never the permission.
            chkViewEntries = new FC.UICheckBoxCell(UIResources.lblViewEntries, 300);
            chkViewEntries.NativeButton.Bind("value", this, "viewEntries", null);
            chkViewPasswordHistory = new FC.UICheckBoxCell(UIResources.lblViewPasswordHistory, 300);
            chkViewPasswordHistory.NativeButton.Bind("value", this, "viewPasswordHistory", null);
            chkViewPasswordHistory.NativeButton.Activated += ChkViewPasswordHistory_CheckedChanged;
            box.CreateCheckboxRow(chkViewEntries, chkViewPasswordHistory);

            chkAddEntries = new FC.UICheckBoxCell(UIResources.lblAddEntries, 300);
            chkAddEntries.NativeButton.Bind("value", this, "addEntries", null);
            chkAddEntries.NativeButton.Activated += ChkAddEntries_CheckedChanged;
            chkViewSensitiveHistory = new FC.UICheckBoxCell(UIResources.lblViewSensitiveHistory, 300);
            chkViewSensitiveHistory.NativeButton.Bind("value", this, "viewSensitiveHistory", null);
            chkViewSensitiveHistory.NativeButton.Activated += ChkViewSensitiveHistory_CheckedChanged;
            box.CreateCheckboxRow(chkAddEntries, chkViewSensitiveHistory);

            chkEditEntries = new FC.UICheckBoxCell(UIResources.lblEditEntries, 300);
            chkEditEntries.NativeButton.Bind("value", this, "editEntries", null);
            chkEditEntries.NativeButton.Activated += ChkEditEntries_CheckedChanged;
            chkViewEntryLogs = new FC.UICheckBoxCell(UIResources.lblViewEntryLogs, 300);
            chkViewEntryLogs.NativeButton.Bind("value", this, "viewEntryLogs", null);
            chkViewEntryLogs.NativeButton.Activated += ChkViewEntryLogs_CheckedChanged;
            box.CreateCheckboxRow(chkEditEntries, chkViewEntryLogs);

            chkDeleteEntries = new FC.UICheckBoxCell(UIResources.lblDeleteEntries, 300);
            chkDeleteEntries.NativeButton.Bind("value", this, "deleteEntries", null);
            chkDeleteEntries.NativeButton.Activated += ChkDeleteEntries_CheckedChanged;
            chkManageAttachments = new FC.UICheckBoxCell(UIResources.lblManageAttachments, 300);
            chkManageAttachments.NativeButton.Bind("value", this, "manageAttachments", null);
            chkManageAttachments.NativeButton.Activated += ChkManageAttachments_CheckedChanged;
            box.CreateCheckboxRow(chkDeleteEntries, chkManageAttachments);

            chkViewPassword = new FC.UICheckBoxCell(UIResources.lblViewPassword, 300);
            chkViewPassword.NativeButton.Bind("value", this, "viewPassword", null);
            chkViewPassword.NativeButton.Activated += ChkViewPassword_CheckedChanged;
            chkManageDocumentation = new FC.UICheckBoxCell(UIResources.lblManageDocumentation, 300);
            chkManageDocumentation.NativeButton.Bind("value", this, "manageDocumentation", null);
            chkManageDocumentation.NativeButton.Activated += ChkManageDocumentation_CheckedChanged;
            box.CreateCheckboxRow(chkViewPassword, chkManageDocumentation);

            chkViewSensitive = new FC.UICheckBoxCell(UIResources.lblViewSensitive, 300);
            chkViewSensitive.NativeButton.Bind("value", this, "viewSensitive", null);
            chkViewSensitive.NativeButton.Activated += ChkViewSensitive_CheckedChanged;
            // Labelled as temporary access approver but bound to "approveCheckout", which
            // ApproveCheckout_CheckedChanged writes to TemporaryAccessApprover.
            chkApproveCheckout = new FC.UICheckBoxCell(UIResources.lblTemporaryAccessApprover, 300);
            chkApproveCheckout.NativeButton.Bind("value", this, "approveCheckout", null);
            chkApproveCheckout.NativeButton.Activated += ChkApproveCheckout_CheckedChanged;
            box.CreateCheckboxRow(chkViewSensitive, chkApproveCheckout);

            chkForceCheckin = new FC.UICheckBoxCell(UIResources.lblForceCheckin, 300);
            chkForceCheckin.NativeButton.Bind("value", this, "forceCheckin", null);
            chkForceCheckin.NativeButton.Activated += ChkForceCheckin_CheckedChanged;
            chkViewRecordings = new FC.UICheckBoxCell(UIResources.lblViewRecordings, 300);
            chkViewRecordings.NativeButton.Bind("value", this, "viewRecordings", null);
            chkViewRecordings.NativeButton.Activated += ChkViewRecordings_CheckedChanged;
            box.CreateCheckboxRow(chkForceCheckin, chkViewRecordings);

            chkEditVPNSSHGatewayConfiguration = new FC.UICheckBoxCell(UIResources.lblEditVPNSSHGatewayConfiguration, 300);
            // Bound to "editVPNConfiguration", the key exported by EditVPNConfiguration, not a key
            // matching this field's name.
            chkEditVPNSSHGatewayConfiguration.NativeButton.Bind("value", this, "editVPNConfiguration", null);
            chkEditVPNSSHGatewayConfiguration.NativeButton.Activated += ChkEditVPNSSHGatewayConfiguration_CheckedChanged;
            chkEditSessionRecordingConfiguration = new FC.UICheckBoxCell(UIResources.lblEditSessionRecordingConfiguration, 300);
            chkEditSessionRecordingConfiguration.NativeButton.Bind("value", this, "editSessionRecordingConfiguration", null);
            chkEditSessionRecordingConfiguration.NativeButton.Activated += ChkSessionRecordingConfiguration_CheckedChanged;
            box.CreateCheckboxRow(chkEditVPNSSHGatewayConfiguration, chkEditSessionRecordingConfiguration);

            // Embedded once every row exists, below the header built in LoadView.
            uiGrid.EmbedUnder(View, headerView);

            return uiGrid;
        }

        /// <summary>
        /// Writes the new AddEntries value, then sets EditEntries, ManageAttachments, ViewPassword,
        /// ViewSensitive and ManageDocumentation to true whatever that value is. Checking it traces
        /// through SetControlStates as: AddEntries locks Edit entries, EditEntries locks Manage
        /// documentation and Manage attachments, ManageAttachments locks View password, and
        /// ViewPassword locks View sensitive.
        /// </summary>
        private void ChkAddEntries_CheckedChanged(object sender, EventArgs args)
        {
            this.permission.AddEntries = AddEntries;
            this.permission.EditEntries = true;
            this.permission.ManageAttachments = true;
            this.permission.ViewPassword = true;
            this.permission.ViewSensitive = true;
            this.permission.ManageDocumentation = true;
            SetControlStates();
        }

        /// <summary>
        /// Neither approver nor force check-in has an enablement rule, so the refresh here only
        /// re-syncs the properties.
        /// </summary>
        private void ChkApproveCheckout_CheckedChanged(object sender, EventArgs e)
        {
            this.permission.TemporaryAccessApprover = ApproveCheckout;
            SetControlStates();
        }

        /// <summary>
        /// The connect checkbox drives the permission's ExecuteEntries flag.
        /// </summary>
        private void ChkConnect_CheckedChanged(object sender, EventArgs args)
        {
            this.permission.ExecuteEntries = Connect;
            SetControlStates();
        }

        /// <summary>
        /// Delete entries implies nothing else, so only its own flag changes before the refresh.
        /// </summary>
        private void ChkDeleteEntries_CheckedChanged(object sender, EventArgs args)
        {
            this.permission.DeleteEntries = DeleteEntries;
            SetControlStates();
        }

        /// <summary>
        /// Sets EditEntries from the checkbox and forces attachments, password, sensitive data and
        /// documentation on; the refresh then locks the documentation and attachments checkboxes
        /// while EditEntries stays true.
        /// </summary>
        private void ChkEditEntries_CheckedChanged(object sender, EventArgs args)
        {
            this.permission.EditEntries = EditEntries;
            this.permission.ManageAttachments = true;
            this.permission.ViewPassword = true;
            this.permission.ViewSensitive = true;
            this.permission.ManageDocumentation = true;
            SetControlStates();
        }

        /// <summary>
        /// Forces EditEntries on, which makes the refresh lock Manage documentation and Manage
        /// attachments, though this handler does not set those two flags itself.
        /// </summary>
        private void ChkEditVPNSSHGatewayConfiguration_CheckedChanged(object sender, EventArgs e)
        {
            this.permission.EditVPNSSHGatewayConfiguration = EditVPNConfiguration;
            this.permission.EditEntries = true;
            SetControlStates();
        }

        /// <summary>
        /// The refresh copies ForceCheckin back from the permission after the enablement rules are
        /// applied.
        /// </summary>
        private void ChkForceCheckin_CheckedChanged(object sender, EventArgs e)
        {
            this.permission.ForceCheckin = ForceCheckin;
            SetControlStates();
        }

        /// <summary>
        /// Forces ViewPassword and ViewSensitive on; while ManageAttachments is true the refresh
        /// disables the View password checkbox.
        /// </summary>
        private void ChkManageAttachments_CheckedChanged(object sender, EventArgs args)
        {
            this.permission.ManageAttachments = ManageAttachments;
            this.permission.ViewPassword = true;
            this.permission.ViewSensitive = true;
            SetControlStates();
        }

        /// <summary>
        /// Documentation implies nothing else; it is itself locked by SetControlStates whenever
        /// EditEntries is true.
        /// </summary>
        private void ChkManageDocumentation_CheckedChanged(object sender, EventArgs args)
        {
            this.permission.ManageDocumentation = ManageDocumentation;
            SetControlStates();
        }

        /// <summary>
        /// Forces EditEntries and ViewRecordings on; only EditEntries leads to locked checkboxes,
        /// as SetControlStates has no rule for View recordings.
        /// </summary>
        private void ChkSessionRecordingConfiguration_CheckedChanged(object sender, EventArgs e)
        {
            this.permission.EditSessionRecordingConfiguration = EditSessionRecordingConfiguration;
            this.permission.EditEntries = true;
            this.permission.ViewRecordings = true;
            SetControlStates();
        }

        /// <summary>
        /// While View password history or View sensitive history is checked this checkbox is
        /// disabled, so this handler runs only when neither is set.
        /// </summary>
        private void ChkViewEntryHistory_CheckedChanged(object sender, EventArgs args)
        {
            this.permission.ViewEntryHistory = ViewEntryHistory;
            SetControlStates();
        }

        private void ChkViewEntryLogs_CheckedChanged(object sender, EventArgs args)
        {
            this.permission.ViewEntryLogs = ViewEntryLogs;
            SetControlStates();
        }

        /// <summary>
        /// Forces ViewSensitive on; while ViewPassword stays true the refresh disables View
        /// sensitive so it cannot be cleared on its own.
        /// </summary>
        private void ChkViewPassword_CheckedChanged(object sender, EventArgs args)
        {
            this.permission.ViewPassword = ViewPassword;
            this.permission.ViewSensitive = true;
            SetControlStates();
        }

        /// <summary>
        /// Checking this sets ViewPassword, ViewSensitive and ViewEntryHistory; the refresh then
        /// disables View password, View entry history and View sensitive, because each is implied
        /// by a checked box.
        /// </summary>
        private void ChkViewPasswordHistory_CheckedChanged(object sender, EventArgs args)
        {
            this.permission.ViewPasswordHistory = ViewPasswordHistory;
            this.permission.ViewPassword = true;
            this.permission.ViewSensitive = true;
            this.permission.ViewEntryHistory = true;
            SetControlStates();
        }

        private void ChkViewRecordings_CheckedChanged(object sender, EventArgs e)
        {
            this.permission.ViewRecordings = ViewRecordings;
            SetControlStates();
        }

        /// <summary>
        /// Reachable only while View password and View sensitive history are both clear, since
        /// either one disables this checkbox.
        /// </summary>
        private void ChkViewSensitive_CheckedChanged(object sender, EventArgs args)
        {
            this.permission.ViewSensitive = ViewSensitive;
            SetControlStates();
        }

        /// <summary>
        /// Forces ViewEntryHistory and ViewSensitive on, and the refresh locks both of those
        /// checkboxes while this flag stays true.
        /// </summary>
        private void ChkViewSensitiveHistory_CheckedChanged(object sender, EventArgs args)
        {
            this.permission.ViewSensitiveHistory = ViewSensitiveHistory;
            this.permission.ViewEntryHistory = true;
            this.permission.ViewSensitive = true;
            SetControlStates();
        }

        /// <summary>
        /// Used only in read-only mode; disables all eighteen checkboxes, including View entries
        /// and the two check-out boxes that SetControlStates never disables.
        /// </summary>
        private void SetAllChksDisabled()
        {
            this.chkViewEntries.Enabled = false;
            this.chkDeleteEntries.Enabled = false;
            this.chkViewSensitive.Enabled = false;
            this.chkManageAttachments.Enabled = false;
            this.chkViewEntryHistory.Enabled = false;
            this.chkAddEntries.Enabled = false;
            this.chkConnect.Enabled = false;
            this.chkViewPasswordHistory.Enabled = false;
            this.chkManageDocumentation.Enabled = false;
            this.chkEditEntries.Enabled = false;
            this.chkViewPassword.Enabled = false;
            this.chkViewSensitiveHistory.Enabled = false;
            this.chkViewEntryLogs.Enabled = false;
            this.chkForceCheckin.Enabled = false;
            this.chkApproveCheckout.Enabled = false;
            this.chkViewRecordings.Enabled = false;
            this.chkEditVPNSSHGatewayConfiguration.Enabled = false;
            this.chkEditSessionRecordingConfiguration.Enabled = false;
        }

        /// <summary>
        /// Pulls every flag from the permission into its exported property, which through the
        /// bindings updates each checkbox, then recomputes which checkboxes are locked. A checkbox
        /// is disabled while a checked box already forces its permission on, so the implied
        /// permission cannot be cleared alone. Handlers call this after writing, so the permission
        /// must be updated before it runs.
        /// </summary>
        private void SetControlStates()
        {
            // View entries is shown checked regardless of the permission.
            this.ViewEntries = true;
            this.DeleteEntries = this.permission.DeleteEntries;
            this.ViewSensitive = this.permission.ViewSensitive;
            this.ManageAttachments = this.permission.ManageAttachments;
            this.ViewEntryHistory = this.permission.ViewEntryHistory;
            this.AddEntries = this.permission.AddEntries;
            this.Connect = this.permission.ExecuteEntries;
            this.ViewPasswordHistory = this.permission.ViewPasswordHistory;
            this.ManageDocumentation = this.permission.ManageDocumentation;
            this.EditEntries = this.permission.EditEntries;
            this.ViewPassword = this.permission.ViewPassword;
            this.ViewSensitiveHistory = this.permission.ViewSensitiveHistory;
            this.ViewEntryLogs = this.permission.ViewEntryLogs;
            this.ViewRecordings = this.permission.ViewRecordings;
            this.EditVPNConfiguration = this.permission.EditVPNSSHGatewayConfiguration;
            this.EditSessionRecordingConfiguration = this.permission.EditSessionRecordingConfiguration;
            
            // These rules read the properties just assigned, so they must stay after the copy
            // block; moved earlier they would use the previous values.
            this.chkEditEntries.Enabled = !this.AddEntries;
            this.chkManageDocumentation.Enabled = !this.EditEntries;
            this.chkManageAttachments.Enabled = !this.EditEntries;
            this.chkViewSensitive.Enabled = !this.ViewPassword && !this.ViewSensitiveHistory;
            this.chkViewEntryHistory.Enabled = !this.ViewPasswordHistory && !this.ViewSensitiveHistory;
            this.chkViewPassword.Enabled = !this.ManageAttachments && !this.ViewPasswordHistory && !this.ManageAttachments;
            
            // Check-out flags are copied last and have no enablement rule of their own.
            this.ForceCheckin = this.permission.ForceCheckin;
            this.ApproveCheckout = permission.TemporaryAccessApprover;
        }
    }
}
