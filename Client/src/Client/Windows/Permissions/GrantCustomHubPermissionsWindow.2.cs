/*
 * Shows one HubEntryPermission as a grid of checkboxes in a modal dialog and writes each change
 * straight into that object. LoadUserGroupOrRolePermissionsSet stores the permission and calls
 * SetControlState, which copies its flags into the boxes and locks any box that another ticked box
 * implies. Each toggle handler stores its flag, turns on the flags it implies, then calls
 * SetControlState again to redraw. OnApply copies every box back and answers Ok, and the caller
 * reads the edited object from SetCustomEntryPermission. In read-only mode Apply is hidden and
 * every box is disabled.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows.Permissions
{

    public class GrantCustomHubPermissionsWindow : BaseModalDialog
    {
        
        [UI] private readonly Button butApply;
        [UI] private readonly Button butClose;
        [UI] private readonly Label lblTitle;
        [UI] private readonly Grid gridPermissions;
        [UI] private readonly CheckButton chkViewEntries;
        [UI] private readonly CheckButton chkAddEntries;
        [UI] private readonly CheckButton chkEditEntries;
        [UI] private readonly CheckButton chkDeleteEntries;
        [UI] private readonly CheckButton chkConnect;
        [UI] private readonly CheckButton chkViewPassword;
        [UI] private readonly CheckButton chkViewSensitive;
        [UI] private readonly CheckButton chkViewPasswordHistory;
        [UI] private readonly CheckButton chkViewSensitiveHistory;
        [UI] private readonly CheckButton chkManageAttachments;
        [UI] private readonly CheckButton chkManageDocumentation;
        [UI] private readonly CheckButton chkViewEntryLogs;
        [UI] private readonly CheckButton chkViewEntryHistory;
        [UI] private readonly CheckButton chkForceCheckIn;
        [UI] private readonly CheckButton chkTemporaryAccessApprover;
        [UI] private readonly Image imgHeader;
        /// <summary>
        /// The object being edited. Toggle handlers write into it as soon as a box changes, so the
        /// caller's instance is already altered before Apply is pressed.
        /// </summary>
        private HubEntryPermission permission;
        private bool isReadOnly;

        public GrantCustomHubPermissionsWindow(HubEntryPermission permission = null, bool isReadOnly = false)
            : this(BuilderHelper.CreateBuilder(), permission, isReadOnly) { }

        private GrantCustomHubPermissionsWindow(Builder builder, HubEntryPermission permission, bool isReadOnly = false) : base(
            builder.GetRawOwnedObject("GrantCustomHubPermissionsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.imgHeader.Pixbuf = (Gdk.Pixbuf)ImageManager.ApplicationLarge;

            this.LoadUserGroupOrRolePermissionsSet(permission, isReadOnly);
        }
        
        /// <summary>
        /// Returns the same instance that was loaded and edited, or null if none has been loaded.
        /// </summary>
        public HubEntryPermission SetCustomEntryPermission()
        {
            return this.permission;
        }

        public string Title
        {
            get => this.lblTitle.Text; set => this.lblTitle.Text = value;
        }

        /// <summary>
        /// Can be called again to reload another permission. A null permission leaves the
        /// boxes as they are until one is loaded.
        /// </summary>
        public void LoadUserGroupOrRolePermissionsSet(HubEntryPermission entryPermission, bool isReadOnly = false)
        {
            this.isReadOnly = isReadOnly;
            this.permission = entryPermission;

            // SetControlState runs before SetAllChksDisabled because it sets Sensitive on several
            // boxes. In read-only mode the disabling must come last, or those boxes would be
            // enabled again.
            this.SetControlState();

            //set all the checkboxes to disabled
            if (this.isReadOnly)
            {
                this.SetAllChksDisabled();
            }
        }

        /// <summary>
        /// Disables all 15 checkboxes. A later SetControlState call can enable some of them again.
        /// </summary>
        private void SetAllChksDisabled()
        {
            this.chkViewEntries.Sensitive = false;
            this.chkDeleteEntries.Sensitive = false;
            this.chkViewSensitive.Sensitive = false;
            this.chkManageAttachments.Sensitive = false;
            this.chkViewEntryHistory.Sensitive = false;
            this.chkAddEntries.Sensitive = false;
            this.chkConnect.Sensitive = false;
            this.chkViewPasswordHistory.Sensitive = false;
            this.chkManageDocumentation.Sensitive = false;
            this.chkEditEntries.Sensitive = false;
            this.chkViewPassword.Sensitive = false;
            this.chkViewSensitiveHistory.Sensitive = false;
            this.chkViewEntryLogs.Sensitive = false;
            this.chkForceCheckIn.Sensitive = false;
            this.chkTemporaryAccessApprover.Sensitive = false;
        }

        #region Methods

        private void SetControlState()
        {
            // Apply is hidden in read-only mode, which leaves Close.
            this.butApply.Visible = !this.isReadOnly;

            this.butClose.Label = UIResources.lblClose;

            // With no permission loaded, the boxes keep whatever state they already have.
            if (this.permission == null) return;
            
            this.chkViewEntries.Active = this.permission.ViewEntries;
            this.chkDeleteEntries.Active = this.permission.DeleteEntries;
            this.chkViewSensitive.Active = this.permission.ViewSensitive;
            this.chkManageAttachments.Active = this.permission.ManageAttachments;
            this.chkViewEntryHistory.Active = this.permission.ViewEntryHistory;
            this.chkAddEntries.Active = this.permission.AddEntries;
            this.chkConnect.Active = this.permission.ExecuteEntries;
            this.chkViewPasswordHistory.Active = this.permission.ViewPasswordHistory;
            this.chkManageDocumentation.Active = this.permission.ManageDocumentation;
            this.chkEditEntries.Active = this.permission.EditEntries;
            this.chkViewPassword.Active = this.permission.ViewPassword;
            this.chkViewSensitiveHistory.Active = this.permission.ViewSensitiveHistory;
            this.chkViewEntryLogs.Active = this.permission.ViewEntryLogs;
            // These locks read the Active values set just above, so they must come after them. A
            // box is locked while a box that implies it is ticked. Add locks Edit, and Edit locks
            // Manage Attachments and Manage Documentation. View Password or View Sensitive History
            // locks View Sensitive, and View Password History or View Sensitive History locks View
            // Entry History. Manage Attachments or View Password History locks View Password.
            this.chkEditEntries.Sensitive = !this.chkAddEntries.Active;
            this.chkManageAttachments.Sensitive = this.chkManageDocumentation.Sensitive = !this.chkEditEntries.Active;
            this.chkViewSensitive.Sensitive = !this.chkViewPassword.Active && !this.chkViewSensitiveHistory.Active;
            this.chkViewEntryHistory.Sensitive = !this.chkViewPasswordHistory.Active && !this.chkViewSensitiveHistory.Active;
            this.chkViewPassword.Sensitive = !this.chkManageAttachments.Active && !this.chkViewPasswordHistory.Active;
            // Force Check-In and Temporary Access Approver depend on no other box and are never
            // locked here.
            this.chkForceCheckIn.Active = this.permission.ForceCheckin;
            this.chkTemporaryAccessApprover.Active = this.permission.TemporaryAccessApprover;
        }
        
        #endregion

        #region Control Events

        /// <summary>
        /// Copies the state of every box into the permission, whether or not the box is locked; the
        /// Connect box is stored as ExecuteEntries.
        /// </summary>
        private void OnApply(object sender, EventArgs args)
        {
            //add the updated checkbox selection values back to the entry permissions
            this.permission.ViewEntries = this.chkViewEntries.Active;
            this.permission.AddEntries = this.chkAddEntries.Active;
            this.permission.EditEntries = this.chkEditEntries.Active;
            this.permission.DeleteEntries = this.chkDeleteEntries.Active;
            this.permission.ExecuteEntries = this.chkConnect.Active;
            this.permission.ViewPassword = this.chkViewPassword.Active;
            this.permission.ViewSensitive = this.chkViewSensitive.Active;
            this.permission.ViewPasswordHistory = this.chkViewPasswordHistory.Active;
            this.permission.ViewSensitiveHistory = this.chkViewSensitiveHistory.Active;
            this.permission.ManageAttachments = this.chkManageAttachments.Active;
            this.permission.ManageDocumentation = this.chkManageDocumentation.Active;
            this.permission.ViewEntryLogs = this.chkViewEntryLogs.Active;
            this.permission.ViewEntryHistory = this.chkViewEntryHistory.Active;
            this.permission.ForceCheckin = this.chkForceCheckIn.Active;
            this.permission.TemporaryAccessApprover = this.chkTemporaryAccessApprover.Active;

            //hide the dialog as we're done
            this.Hide();
            this.Respond(ResponseType.Ok);
        }

        /// <summary>
        /// Each handler stores its box and forces the dependent permission on when the box is
        /// ticked: unticking Add leaves Edit as it was, merely unlocked. The null guard covers
        /// toggles fired before a permission is loaded.
        /// </summary>
        private void OnAddEntriesToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;

            this.permission.AddEntries = this.chkAddEntries.Active;
            this.permission.EditEntries |= this.chkAddEntries.Active;
            SetControlState();
        }

        /// <summary>
        /// Ticking Edit also turns on Manage Attachments and Manage Documentation, and the redraw
        /// then locks both.
        /// </summary>
        private void OnEditEntriesToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;


            this.permission.EditEntries = this.chkEditEntries.Active;
            this.permission.ManageAttachments |= this.chkEditEntries.Active;
            this.permission.ManageDocumentation |= this.chkEditEntries.Active;
            SetControlState();
        }

        /// <summary>
        /// The Delete, Force Check-In, Manage Documentation, Temporary Access Approver, View Entry
        /// History, View Entry Logs, View Sensitive and Connect handlers store only their own flag,
        /// because those flags imply no other flag.
        /// </summary>
        private void OnDeleteEntriesToggled(object sender, EventArgs args)
        {
            if (permission == null) return;

            this.permission.DeleteEntries = this.chkDeleteEntries.Active;
            SetControlState();
        }

        private void OnForceCheckInToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;

            this.permission.ForceCheckin = this.chkForceCheckIn.Active;
            SetControlState();
        }

        /// <summary>
        /// Ticking Manage Attachments turns on View Password, which the redraw then locks.
        /// Implications go one step only: this handler does not itself set View Sensitive, which
        /// View Password implies.
        /// </summary>
        private void OnManageAttachmentsToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;

            this.permission.ManageAttachments = this.chkManageAttachments.Active;
            this.permission.ViewPassword |= this.chkManageAttachments.Active;
            SetControlState();
        }

        private void OnManageDocumentationToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;

            this.permission.ManageDocumentation = this.chkManageDocumentation.Active;
            SetControlState();
        }

        private void OnTemporaryAccessApproverToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;

            this.permission.TemporaryAccessApprover = this.chkTemporaryAccessApprover.Active;
            SetControlState();
        }

        private void OnViewEntryHistoryToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;

            this.permission.ViewEntryHistory = this.chkViewEntryHistory.Active;
            SetControlState();
        }

        private void OnViewEntryLogsToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;

            this.permission.ViewEntryLogs = this.chkViewEntryLogs.Active;
            SetControlState();
        }

        /// <summary>
        /// Ticking View Password turns on View Sensitive. Starting from all flags off, the tick
        /// leaves ViewPassword and ViewSensitive true, and the View Sensitive box shows as ticked
        /// and locked.
        /// </summary>
        private void OnViewPasswordToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;

            this.permission.ViewPassword = this.chkViewPassword.Active;
            this.permission.ViewSensitive |= this.chkViewPassword.Active;
            SetControlState();
        }

        private void OnViewSensitiveToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;

            this.permission.ViewSensitive = this.chkViewSensitive.Active;
            SetControlState();
        }

        /// <summary>
        /// Ticking View Sensitive History turns on View Entry History and View Sensitive. Both stay
        /// locked while this box stays ticked.
        /// </summary>
        private void OnViewSensitiveHistoryToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;

            this.permission.ViewSensitiveHistory = this.chkViewSensitiveHistory.Active;
            this.permission.ViewEntryHistory |= this.chkViewSensitiveHistory.Active;
            this.permission.ViewSensitive |= this.chkViewSensitiveHistory.Active;
            SetControlState();
        }

        /// <summary>
        /// Ticking View Password History turns on View Password and View Entry History. View
        /// Password stays locked until both View Password History and Manage Attachments are
        /// unticked.
        /// </summary>
        private void OnViewPasswordHistoryToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;

            this.permission.ViewPasswordHistory = this.chkViewPasswordHistory.Active;
            this.permission.ViewPassword |= this.chkViewPasswordHistory.Active;
            this.permission.ViewEntryHistory |= this.chkViewPasswordHistory.Active;
            SetControlState();
        }

        /// <summary>
        /// The Connect box maps to the ExecuteEntries flag.
        /// </summary>
        private void OnConnectToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;

            this.permission.ExecuteEntries = this.chkConnect.Active;
            SetControlState();
        }

        #endregion
    }
}
