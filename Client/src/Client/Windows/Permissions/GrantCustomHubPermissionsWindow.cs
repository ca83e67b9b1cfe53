/*
 * Shows one HubEntryPermission as fifteen check boxes and lets the user change them, or only view
 * them in read-only mode. Each toggle handler writes its box into the loaded permission at once,
 * may force dependent flags on, and then calls SetControlState. SetControlState copies the
 * permission back into the boxes and locks each box that a checked box has forced on. Setting a
 * box's Active fires its Toggled handler when the state changes, so one click can cascade through
 * several handlers. OnApply copies every box into the permission, and callers read the result
 * through SetCustomEntryPermission.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using GLib;
using Gtk;

namespace Client.Windows.Permissions
{
    public class GrantCustomHubPermissionsWindow : BaseModalDialog
    {
        /// <summary>
        /// These widget fields are filled by builder.Autoconnect, so the constructor must call it
        /// before touching any of them.
        /// </summary>
        [UI] private readonly Button butApply = null;
        [UI] private readonly Button butClose = null;
        [UI] private readonly Label lblTitle = null;
        [UI] private readonly Grid gridPermissions = null;
        [UI] private readonly CheckButton chkViewEntries = null;
        [UI] private readonly CheckButton chkAddEntries = null;
        [UI] private readonly CheckButton chkEditEntries = null;
        [UI] private readonly CheckButton chkDeleteEntries = null;
        [UI] private readonly CheckButton chkConnect = null;
        [UI] private readonly CheckButton chkViewPassword = null;
        [UI] private readonly CheckButton chkViewSensitive = null;
        [UI] private readonly CheckButton chkViewPasswordHistory = null;
        [UI] private readonly CheckButton chkViewSensitiveHistory = null;
        [UI] private readonly CheckButton chkManageAttachments = null;
        [UI] private readonly CheckButton chkManageDocumentation = null;
        [UI] private readonly CheckButton chkViewEntryLogs = null;
        [UI] private readonly CheckButton chkViewEntryHistory = null;
        [UI] private readonly CheckButton chkForceCheckIn = null;
        [UI] private readonly CheckButton chkTemporaryAccessApprover = null;
        [UI] private readonly Image imgHeader = null;

        /// <summary>
        /// Holds the caller's own object, not a copy, so the toggle handlers and OnApply change it
        /// in place.
        /// </summary>
        private HubEntryPermission permission = null;
        /// <summary>
        /// When true, the Apply button is hidden and every box is disabled after each load.
        /// </summary>
        private bool isReadOnly = false;

        public GrantCustomHubPermissionsWindow(HubEntryPermission permission = null, bool isReadOnly = false) : this(BuilderHelper.CreateBuilder(), permission, isReadOnly)
        {
        }
        
        private GrantCustomHubPermissionsWindow(Builder builder, HubEntryPermission permission, bool isReadOnly = false) : base(builder.GetRawOwnedObject("GrantCustomHubPermissionsWindow"))
        {
            // Autoconnect must run first, because every later line uses the widget fields it
            // fills.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            imgHeader.Pixbuf = ImageManager.ApplicationLarge;


            // A null permission leaves the boxes as they are until one is loaded.
            this.LoadUserGroupOrRolePermissionsSet(permission, isReadOnly);
        }

        /// <summary>
        /// Returns the stored reference, which is null if nothing was loaded. After Apply it
        /// carries the states of the boxes.
        /// </summary>
        public HubEntryPermission SetCustomEntryPermission()
        {
            return this.permission;
        }

        /// <summary>
        /// Reads and writes the header label's text.
        /// </summary>
        public string Title
        {
            get => this.lblTitle.Text;
            set => this.lblTitle.Text = value;
        }

        /// <summary>
        /// Can be called again to switch to another permission; the new object replaces the old one
        /// before the boxes are refreshed from it. Disabling runs after SetControlState so that it
        /// overrides the sensitivity that method sets.
        /// </summary>
        public void LoadUserGroupOrRolePermissionsSet(HubEntryPermission entryPermission, bool isReadOnly= false)
        {
            this.isReadOnly = isReadOnly;
            this.permission = entryPermission;
            this.SetControlState();
            if (this.isReadOnly)
                this.SetAllChksDisabled();
        }

        /// <summary>
        /// Covers all fifteen boxes, including the ones that SetControlState never makes
        /// insensitive.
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

        private void SetControlState()
        {
            // The button state is set even when no permission is loaded, because it comes before
            // the early return.
            this.butApply.Visible = !this.isReadOnly;
            butClose.Label = UIResources.lblClose;

            if (this.permission == null) return;

            // Assigning Active fires the box's Toggled handler only when the value changes. That
            // handler writes the value into the permission, may force dependants on, and calls
            // this method again. The recursion ends once every box matches the permission.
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


            // Each lock mirrors a forcing rule in the handlers: a box is insensitive while any box
            // that forces it on is checked, so it cannot be cleared underneath it. The locks read
            // the Active values set just above, so they must follow those assignments. For
            // example, with View password history checked, both View password and View entry
            // history are locked.
            this.chkEditEntries.Sensitive = !this.chkAddEntries.Active;
            this.chkManageAttachments.Sensitive = this.chkManageDocumentation.Sensitive = !this.chkEditEntries.Active;
            
            this.chkViewSensitive.Sensitive = !this.chkViewPassword.Active && !this.chkViewSensitiveHistory.Active;
            this.chkViewEntryHistory.Sensitive = !this.chkViewPasswordHistory.Active && !this.chkViewSensitiveHistory.Active;
            this.chkViewPassword.Sensitive = !this.chkManageAttachments.Active && !this.chkViewPasswordHistory.Active;
            // These two flags force nothing and lock nothing, so their place after the locks has
            // no effect on the locks.
            this.chkForceCheckIn.Active = this.permission.ForceCheckin;
            this.chkTemporaryAccessApprover.Active = this.permission.TemporaryAccessApprover;
        }

        private void OnApply(object sender, EventArgs args)
        {
            // Assumes a permission has been loaded. Every box is copied, so the permission ends up
            // matching exactly what is shown.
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
            // The dialog is hidden before it responds with Ok.
            this.Hide();
            this.Respond(ResponseType.Ok);
        }

        /// <summary>
        /// The guard covers toggles that arrive while no permission is loaded. Edit is forced on
        /// only when Add is checked, so clearing Add leaves Edit as it was but unlocked. Through
        /// the chain, checking Add also ends with attachments, documentation, View password and
        /// View sensitive on.
        /// </summary>
        private void OnAddEntriesToggled(object sender, EventArgs args)
        {
            // Only Add and Edit are written here. The rest of the chain comes from the Toggled
            // handlers that SetControlState fires as it updates the boxes.
            if (this.permission == null) return;
            this.permission.AddEntries = this.chkAddEntries.Active;
            this.permission.EditEntries |= this.chkAddEntries.Active;
            this.SetControlState();
        }

        /// <summary>
        /// Attachments and documentation are forced on only when Edit is checked, the same as Edit
        /// under Add.
        /// </summary>
        private void OnEditEntriesToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;
            this.permission.EditEntries = this.chkEditEntries.Active;
            this.permission.ManageAttachments |= this.chkEditEntries.Active;
            this.permission.ManageDocumentation |= this.chkEditEntries.Active;
            this.SetControlState();
        }

        /// <summary>
        /// Delete forces nothing. The refresh still runs so that the boxes and locks stay in step
        /// with the permission.
        /// </summary>
        private void OnDeleteEntriesToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;
            this.permission.DeleteEntries = this.chkDeleteEntries.Active;
            this.SetControlState();
        }

        private void OnForceCheckInToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;
            this.permission.ForceCheckin = this.chkForceCheckIn.Active;
            this.SetControlState();
        }

        /// <summary>
        /// Checking Manage attachments forces View password on, which fires OnViewPasswordToggled
        /// and turns View sensitive on as well. Clearing it leaves View password set, and unlocks
        /// it unless View password history is still checked.
        /// </summary>
        private void OnManageAttachmentsToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;
            this.permission.ManageAttachments = this.chkManageAttachments.Active;
            this.permission.ViewPassword |= this.chkManageAttachments.Active;
            this.SetControlState();
        }

        /// <summary>
        /// Documentation forces nothing, so unlike attachments it never turns View password on.
        /// </summary>
        private void OnManageDocumentationToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;
            this.permission.ManageDocumentation = this.chkManageDocumentation.Active;
            this.SetControlState();
        }

        /// <summary>
        /// Temporary access approver forces nothing and is never locked by another box.
        /// </summary>
        private void OnTemporaryAccessApproverToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;
            this.permission.TemporaryAccessApprover = this.chkTemporaryAccessApprover.Active;
            this.SetControlState();
        }

        /// <summary>
        /// Both history boxes force this flag on. It can be cleared only while neither of them is
        /// checked, since SetControlState locks it otherwise.
        /// </summary>
        private void OnViewEntryHistoryToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;
            this.permission.ViewEntryHistory = this.chkViewEntryHistory.Active;
            this.SetControlState();
        }

        private void OnViewEntryLogsToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;
            this.permission.ViewEntryLogs = this.chkViewEntryLogs.Active;
            this.SetControlState();
        }

        /// <summary>
        /// Checking forces View sensitive on and locks it. Clearing leaves View sensitive set, and
        /// unlocks it unless View sensitive history is checked.
        /// </summary>
        private void OnViewPasswordToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;
            this.permission.ViewPassword = this.chkViewPassword.Active;
            this.permission.ViewSensitive |= this.chkViewPassword.Active;
            this.SetControlState();
        }

        private void OnViewSensitiveToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;
            this.permission.ViewSensitive = this.chkViewSensitive.Active;
            this.SetControlState();
        }

        /// <summary>
        /// Checking sets three flags: this one, View entry history and View sensitive, and locks
        /// the last two. Clearing it keeps both forced flags set.
        /// </summary>
        private void OnViewSensitiveHistoryToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;
            this.permission.ViewSensitiveHistory = this.chkViewSensitiveHistory.Active;
            this.permission.ViewEntryHistory |= this.chkViewSensitiveHistory.Active;
            this.permission.ViewSensitive |= this.chkViewSensitiveHistory.Active;
            this.SetControlState();
        }

        /// <summary>
        /// Example: checking this box from all-clear sets View password history, View password and
        /// View entry history. The View password change then fires OnViewPasswordToggled, which
        /// adds View sensitive. That leaves four flags on, with View password, View entry history
        /// and View sensitive locked.
        /// </summary>
        private void OnViewPasswordHistoryToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;
            this.permission.ViewPasswordHistory = this.chkViewPasswordHistory.Active;
            this.permission.ViewPassword |= this.chkViewPasswordHistory.Active;
            this.permission.ViewEntryHistory |= this.chkViewPasswordHistory.Active;
            this.SetControlState();
        }

        /// <summary>
        /// The Connect box is stored as ExecuteEntries; it forces nothing.
        /// </summary>
        private void OnConnectToggled(object sender, EventArgs args)
        {
            if (this.permission == null) return;
            this.permission.ExecuteEntries = this.chkConnect.Active;
            this.SetControlState();
        }
    }
}
